using UnityEngine;

namespace Talmeria.Pizza
{
	/// <summary>
	/// Map prefabs: the block presets per concept (Map/Preset/...) and the objects the factories
	/// spawn on their lanes (Map/Prefabs/Object/...).
	/// </summary>
	internal static class PrefabsMap
	{
		const string Preset = "Map/Preset/";
		const string Objects = "Map/Prefabs/Object/";
		const float Row = 39f;

		const BlockInfo.BlockType F = BlockInfo.BlockType.FOREST;
		const BlockInfo.BlockType W = BlockInfo.BlockType.WALK_ROAD;
		const BlockInfo.BlockType C = BlockInfo.BlockType.CAR;
		const BlockInfo.BlockType R = BlockInfo.BlockType.RIVER;
		const BlockInfo.BlockType K = BlockInfo.BlockType.CABLE_CAR;

		static readonly string[] Cars = {
			"ambo_mesh", "bus_blue", "bus_brown", "car_blue", "car_green", "car_red", "fire_truck_mesh",
			"rubbishTruck_mesh", "taxi_mesh", "ute_empty_blue", "ute_mesh_red", "van_mesh_green", "car_tr", "cop_mesh",
		};

		public static void Register()
		{
			// MapEngine.InitBlocks builds its first 10 blocks from presets whose names hold none of
			// "road_0", "road_ani_", "River", "Rail", so the start is safe ground. Two blocks follow
			// each other only when the first's last row differs from the next one's first row.
			Block("CITY", "sidewalk_01", W, W, W);
			Block("CITY", "park_01", F, W, F);
			Block("CITY", "plaza_01", W, F, F, W);
			Block("CITY", "road_01", C, C);
			Block("CITY", "road_02", C, C, C);
			Block("CITY", "road_ani_01", C, W, C);
			Block("CITY", "River_01", R, R);
			Block("CITY", "River_02", R);

			Block("FOREST", "forest_01", F, F, F);
			Block("FOREST", "trail_01", W, F, W);
			Block("FOREST", "meadow_01", W, W, F);
			Block("FOREST", "road_01", C, C);
			Block("FOREST", "River_01", R, R);
			Block("FOREST", "River_02", R, R, R);
			Block("FOREST", "Rail_cable_01", K, K);

			foreach (string car in Cars)
			{
				string name = car;
				StandIn.AddPrefab(Objects + name, () => Vehicle(name, name.StartsWith("bus") || name.Contains("truck") || name.Contains("Truck") ? 110f : 70f));
			}
			StandIn.AddPrefab(Objects + "cablecar", () => Vehicle("cablecar", 78f));

			StandIn.AddPrefab(Objects + "river_wood", RiverWood);
			StandIn.AddPrefab(Objects + "ship_1", () => Ship("ship_1", 2));
			StandIn.AddPrefab(Objects + "ship_2", () => Ship("ship_2", 3));
			StandIn.AddPrefab(Objects + "ship_3", () => Ship("ship_3", 4));

			StandIn.AddPrefab(Objects + "Hobo01", () => Homeless("Hobo01", false));
			StandIn.AddPrefab(Objects + "Hobo02", () => Homeless("Hobo02", false));
			StandIn.AddPrefab(Objects + "Hobo03", () => Homeless("Hobo03", true));
			StandIn.AddPrefab(Objects + "gang", () => Homeless("gang", false));

			// ObstacleFactory tags these itself (Manhole, Obstacle, Juwel); the gift box keeps its
			// own CharIcon tag. Manholes and trees are on the MapObject layer Pathfinder reads.
			StandIn.AddPrefab(Objects + "manhole", () => Thing("manhole", "MapObject", 30f, 2f));
			StandIn.AddPrefab(Objects + "tree_small_mesh", () => Thing("tree_small_mesh", "MapObject", 30f, 60f));
			StandIn.AddPrefab(Objects + "juwel_point", () => Thing("juwel_point", null, 20f, 20f));
			StandIn.AddPrefab(Objects + "giftbox", GiftBox);

			StandIn.AddPrefab(Objects + "check_normal", () => Thing("check_normal", null, Row, Row));
			StandIn.AddPrefab(Objects + "check_gold_x2", () => Thing("check_gold_x2", null, Row, Row));
			StandIn.AddPrefab(Objects + "check_pizza_x2", () => Thing("check_pizza_x2", null, Row, Row));

			StandIn.AddPrefab(Objects + "rubble_02", () => GameStart.Obj("rubble_02"));
			StandIn.AddPrefab(Objects + "rubble_03", () => GameStart.Obj("rubble_03"));
		}

		/// <summary>
		/// A block preset. types[0] is the far row: row i lies (rows - 1 - i) * 39 ahead of the
		/// block's origin, as MapEngine and BlockElement place it. River rows get a River-tagged
		/// water box; the first ground row gets the CheckPoint markers BlockElement picks from.
		/// </summary>
		static void Block(string concept, string name, params BlockInfo.BlockType[] types)
		{
			StandIn.AddPrefab(Preset + concept + "/" + name, () =>
			{
				GameObject go = GameStart.Obj(name);
				go.AddComponent<BlockInfo>().types = types;

				bool marked = false;
				for (int i = 0; i < types.Length; i++)
				{
					float z = (types.Length - 1 - i) * Row;
					if (types[i] == R)
					{
						GameObject water = GameStart.Obj("River_" + i, go.transform, 0f, 0f, z);
						water.tag = TagManager.GetTagStr(TagManager.Tag.River);
						GameStart.Box(water, Row * 13f, 4f, Row, -2f);
					}
					else if (!marked && (types[i] == F || types[i] == W))
					{
						GameStart.Obj("CheckPoint_L", go.transform, -2f * Row, 0f, z);
						GameStart.Obj("CheckPoint_R", go.transform, 2f * Row, 0f, z);
						marked = true;
					}
				}
				return go;
			});
		}

		/// <summary>
		/// Cars and the cable car: tagged Vehicle, with the "shadow" child the factories hide when
		/// shadows are off.
		/// </summary>
		static GameObject Vehicle(string name, float length)
		{
			GameObject go = GameStart.Obj(name);
			go.tag = TagManager.GetTagStr(TagManager.Tag.Vehicle);
			GameStart.Box(go, length, 30f, 30f, 15f);
			GameObject shadow = GameStart.Obj("shadow", go.transform);
			shadow.tag = TagManager.GetTagStr(TagManager.Tag.shadow);
			return go;
		}

		/// <summary>
		/// The log: CharBase sends "Shock" to it when landed on; RaftFactory adds the RiverWood
		/// landing boxes and the ObjectScale.
		/// </summary>
		static GameObject RiverWood()
		{
			GameObject go = GameStart.Obj("river_wood");
			go.AddComponent<ObjectDamper>();
			return go;
		}

		/// <summary>
		/// A ship of size blocks: "Shock" takes the name of the part landed on (left, center,
		/// right).
		/// </summary>
		static GameObject Ship(string name, int size)
		{
			GameObject go = GameStart.Obj(name);
			go.AddComponent<ShipSisoDamper>();
			string[] parts = { "left", "center", "right" };
			float half = (size - 1) * 0.5f * Row;
			for (int i = 0; i < parts.Length; i++)
			{
				GameObject part = GameStart.Obj(parts[i], go.transform, -half + i * half, 0f, 0f);
				part.tag = TagManager.GetTagStr(TagManager.Tag.RiverWood);
				GameStart.Box(part, Row, Row, Row);
			}
			return go;
		}

		/// <summary>
		/// Thieves and the gang: HeadLook (ObstacleFactory points it at the runner), the AI, and
		/// a body like a runner's. The jumping thief also has LookAtObject, which its AI turns off.
		/// </summary>
		static GameObject Homeless(string name, bool jumper)
		{
			GameObject go = PrefabsChar.Body(name, jumper ? PrefabsChar.JumperClips : PrefabsChar.WalkerClips);
			go.AddComponent<HeadLook>();
			if (jumper)
			{
				go.AddComponent<LookAtObject>();
				go.AddComponent<HomelessJumpAI>();
			}
			else
			{
				go.AddComponent<HomelessWalkAI>();
			}
			return go;
		}

		static GameObject Thing(string name, string layer, float width, float height)
		{
			GameObject go = GameStart.Obj(name);
			if (layer != null)
			{
				go.layer = LayerMask.NameToLayer(layer);
			}
			GameStart.Box(go, width, height, width, height * 0.5f);
			return go;
		}

		static GameObject GiftBox()
		{
			GameObject go = Thing("giftbox", null, 24f, 24f);
			go.tag = TagManager.GetTagStr(TagManager.Tag.CharIcon);
			return go;
		}
	}
}
