using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Pizza
{
	/// <summary>
	/// Character prefabs (Char/prefabs/...): the runner types, the tutorial's Streetman and the
	/// pizza box they stack.
	/// </summary>
	internal static class PrefabsChar
	{
		// Clip lengths in seconds. A hop plays JumpUp at speed 3.5 (0.17 s) or Running_Jump at
		// 4.5; walks and runs follow their own timers (up to about 1 s), so those clips must play
		// at least that long.
		internal static readonly object[] JumperClips = { "Idle", 2f, "JumpReady", 0.2f, "JumpUp", 0.6f };
		internal static readonly object[] WalkerClips = { "Idle", 2f, "Walking", 1.6f, "Running", 1.2f, "Running_Jump", 0.6f, "Standing_Jump", 0.6f };

		public static void Register()
		{
			for (int i = 0; i < (int)CharManager.CharType.MAX; i++)
			{
				CharManager.CharType t = (CharManager.CharType)i;
				StandIn.AddPrefab("Char/prefabs/" + t, () => Character(t));
			}
			// TutorialGUI loads the street man by this spelling.
			StandIn.AddPrefab("Char/prefabs/Streetman", () => Character(CharManager.CharType.STREETMAN));
			StandIn.AddPrefab("Char/prefabs/pizza_box", PizzaBox);
		}

		/// <summary>
		/// The seven animals (CharManager's FOREST concept) hop; the people walk and run.
		/// </summary>
		static bool IsAnimal(CharManager.CharType t)
		{
			return t <= CharManager.CharType.SMARTPENGUIN;
		}

		static GameObject Character(CharManager.CharType t)
		{
			List<object> clips = new List<object>(IsAnimal(t) ? JumperClips : WalkerClips);
			switch (t)
			{
			case CharManager.CharType.SLEEPYPANDA:		clips.Add("Sleep"); clips.Add(2f);	break;
			case CharManager.CharType.HUNGRYELEPHANT:	clips.Add("event"); clips.Add(2f);	break;
			case CharManager.CharType.SMARTPENGUIN:		clips.Add("Event"); clips.Add(2f);	break;
			}

			GameObject go = Body(t.ToString(), clips.ToArray());
			go.tag = TagManager.GetTagStr(TagManager.Tag.Character);
			// The popups and the tutorial remove it from their display copies.
			go.AddComponent<AudioListener>();

			if (IsAnimal(t))
			{
				go.AddComponent<CharJumper>();
			}
			else
			{
				go.AddComponent<CharWalker>();
			}

			switch (t)
			{
			case CharManager.CharType.SLEEPYPANDA:
				go.AddComponent<CharSleepyPanda>();
				GameStart.Obj("Panda_ef", go.transform, 0f, 45f, 0f);
				break;
			case CharManager.CharType.HUNGRYELEPHANT:
				go.AddComponent<CharHungryElephant>();
				break;
			case CharManager.CharType.SMARTPENGUIN:
				go.AddComponent<CharSmartPenguin>();
				GameStart.Obj("Penguin_ef", go.transform, 0f, 45f, 0f);
				break;
			case CharManager.CharType.DEPRESSEDLION:
				// CharDepressedLion anchors its effect on a child of this name too.
				go.AddComponent<CharDepressedLion>();
				GameStart.Obj("Penguin_ef", go.transform, 0f, 45f, 0f);
				break;
			}
			return go;
		}

		/// <summary>
		/// What every runner and NPC body has: Animation with the given clips, a still Rigidbody
		/// (CharBase.Resurrection's resting state), a box the size of a block, the root joint,
		/// the right hand and the pizza stack's Dummy (turned so its local z points up).
		/// </summary>
		internal static GameObject Body(string name, object[] clips)
		{
			GameObject go = GameStart.Obj(name);
			GameStart.Clips(go, clips);

			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.constraints = RigidbodyConstraints.FreezeAll;
			GameStart.Box(go, 26f, 39f, 26f, 19.5f);

			GameObject root = GameStart.Obj("Root_jnt", go.transform);
			GameStart.Obj("Hand_Right_jnt", root.transform, 10f, 20f, 6f);
			GameObject dummy = GameStart.Obj("Dummy", go.transform, 14f, 22f, 6f);
			dummy.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			return go;
		}

		static GameObject PizzaBox()
		{
			GameObject go = GameStart.Obj("pizza_box");
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
