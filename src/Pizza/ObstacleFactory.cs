/*
 * Builds obstacle objects from prefab references kept in a static array indexed by obstacle type
 * value. LoadObstaclePrefabs must run before CreateObstacle is used for any type read from that
 * array, and ReleaseObstaclePrefabs drops those references. CreateObstacle clones the prefab for
 * one type, tags it and attaches an ObstacleType component that records the type. The forest,
 * walk-road and homeless pickers draw a random number and turn it into a CreateObstacle call.
 * ObstacleInfo calls the pickers once per block and keeps what they return.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	/*! 
	 *  @details   장애물 생산하는 Factory 역할 수행
	 */
	public class ObstacleFactory
	{
		/// <summary>
		/// Null until LoadObstaclePrefabs runs and null again after ReleaseObstaclePrefabs. While
		/// loaded it has one slot per OBSTACLE_TYPE value below MAX_TYPE, which is 12 slots. Slots
		/// that are not assigned during the load stay null.
		/// </summary>
		private static GameObject[] prefabs = null;
		
		/// load obstacle prefabs
		public static void LoadObstaclePrefabs()
		{	
			// Releasing first means a second load replaces the whole array instead of mixing old
			// and new references.
			ReleaseObstaclePrefabs();
			// MAX_TYPE comes right after the last real value, so casting it gives the slot count:
			// 12 for the values 0 through 11.
			prefabs = new GameObject[(int)ObstacleType.OBSTACLE_TYPE.MAX_TYPE];

			CharManager.ConceptType charConcept = Singleton<CharManager>.Instance.CurConcept;

			/// Populate obstacle
			prefabs[(int)ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_1] 
                = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/Hobo01");
            prefabs[(int)ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_2] 
                = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/Hobo02");
            prefabs[(int)ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_3] 
                = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/Hobo03");
			prefabs[(int)ObstacleType.OBSTACLE_TYPE.GANG] 
                = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/gang");
            prefabs[(int)ObstacleType.OBSTACLE_TYPE.MANHOLE] 
                = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/manhole");
            prefabs[(int)ObstacleType.OBSTACLE_TYPE.TREE_1] 
				= Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/tree_small_mesh");
			prefabs[(int)ObstacleType.OBSTACLE_TYPE.JUWEL] 
                = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/juwel_point");
		}
		
		/// release obstacle prefabs
		public static void ReleaseObstaclePrefabs()
		{
			// Returns at once when nothing is loaded, so this may be called before the first load.
			if(prefabs == null) return;
			
			for(int i = 0; i < prefabs.Length; i++) {
				prefabs[i] = null;
			}
			// Once this runs, CreateObstacle has no array to index, so a reload is needed before
			// more obstacles are cloned from it.
			prefabs = null;
		}
		
		/// create new obstacle
		public static GameObject CreateObstacle(ObstacleType.OBSTACLE_TYPE ot)
		{
			// go stays null for a type that has no case below, and AddNewObstacle checks for null
			// before placing anything.
			GameObject go = null;

			switch(ot) {
            case ObstacleType.OBSTACLE_TYPE.FIRE_HYDRANT:
				go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.FIRE_HYDRANT]);
				go.tag = TagManager.GetTagStr(TagManager.Tag.Obstacle);
				ObstacleType otype_fire = go.AddComponent<ObstacleType>();
				otype_fire.myType = ObstacleType.OBSTACLE_TYPE.FIRE_HYDRANT;
				break;
			case ObstacleType.OBSTACLE_TYPE.MANHOLE:
                go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.MANHOLE]);
				go.tag = TagManager.GetTagStr(TagManager.Tag.Manhole);
				ObstacleType otype_manhole = go.AddComponent<ObstacleType>();
				otype_manhole.myType = ObstacleType.OBSTACLE_TYPE.MANHOLE;
				break;
            // The three walker cases differ only in prefab. Each walker is tagged Thief and
            // records HOMELESS rather than its walk variant. Each prefab must carry a HeadLook
            // component, and its target is set to the current character's transform.
            case ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_1:                
                go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_1]);
                go.tag = TagManager.GetTagStr(TagManager.Tag.Thief);
                ObstacleType otype_homeless = go.AddComponent<ObstacleType>();
                // Recording HOMELESS here lets ObstacleInfo.CheckHomeless match the walkers, so
                // ObstacleInfo neither moves them on rewind nor destroys them on release.
                otype_homeless.myType = ObstacleType.OBSTACLE_TYPE.HOMELESS;

                HeadLook lookWayBgHomeless = go.GetComponent<HeadLook>();
                lookWayBgHomeless.targetObj = Singleton<GameMain>.Instance.CurrentCharacter.transform;
				break;
			case ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_2:
                go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_2]);
                go.tag = TagManager.GetTagStr(TagManager.Tag.Thief);
                otype_homeless = go.AddComponent<ObstacleType>();
                otype_homeless.myType = ObstacleType.OBSTACLE_TYPE.HOMELESS;

                lookWayBgHomeless = go.GetComponent<HeadLook>();
                lookWayBgHomeless.targetObj = Singleton<GameMain>.Instance.CurrentCharacter.transform;
				break;
			case ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_3:
                go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_3]);
                go.tag = TagManager.GetTagStr(TagManager.Tag.Thief);
                otype_homeless = go.AddComponent<ObstacleType>();
                otype_homeless.myType = ObstacleType.OBSTACLE_TYPE.HOMELESS;

                lookWayBgHomeless = go.GetComponent<HeadLook>();
                lookWayBgHomeless.targetObj = Singleton<GameMain>.Instance.CurrentCharacter.transform;
				break;
			// Gang objects are tagged Homeless and also record HOMELESS as their type, so
			// ObstacleInfo handles them the same way as the walkers.
			case ObstacleType.OBSTACLE_TYPE.GANG:
                go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.GANG]);
                go.tag = TagManager.GetTagStr(TagManager.Tag.Homeless);
				ObstacleType otype_gang = go.AddComponent<ObstacleType>();
				otype_gang.myType = ObstacleType.OBSTACLE_TYPE.HOMELESS;
				
				HeadLook lookWayGang = go.GetComponent<HeadLook>();
				lookWayGang.targetObj = Singleton<GameMain>.Instance.CurrentCharacter.transform;
				break;
			case ObstacleType.OBSTACLE_TYPE.POSTBOX:
                go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.POSTBOX]);
				go.tag = TagManager.GetTagStr(TagManager.Tag.Obstacle);
				ObstacleType otype_postbox = go.AddComponent<ObstacleType>();
				otype_postbox.myType = ObstacleType.OBSTACLE_TYPE.POSTBOX;
				break;
			case ObstacleType.OBSTACLE_TYPE.TREE_1:
				go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.TREE_1]);
				go.tag = TagManager.GetTagStr(TagManager.Tag.Obstacle);
				ObstacleType otype_tree_1 = go.AddComponent<ObstacleType>();
				otype_tree_1.myType = ObstacleType.OBSTACLE_TYPE.TREE_1;
				break;
			case ObstacleType.OBSTACLE_TYPE.JUWEL:
				go = UnityEngine.Object.Instantiate(prefabs[(int)ObstacleType.OBSTACLE_TYPE.JUWEL]);
				go.tag = TagManager.GetTagStr(TagManager.Tag.Juwel);
				ObstacleType otype_juwel = go.AddComponent<ObstacleType>();
				otype_juwel.myType = ObstacleType.OBSTACLE_TYPE.JUWEL;
				break;
			case ObstacleType.OBSTACLE_TYPE.IN_GAME_CHARACTER:
				
				List<CharManager.CharType> chars = Singleton<CharManager>.Instance.GetInGameChars();
				// Random.Range with int arguments excludes the maximum, so the index runs from 0
				// to Count - 1.
				CharManager.CharType selectedChar = chars[UnityEngine.Random.Range(0, chars.Count)];

				// This type is loaded by path as a ready instance instead of being cloned from the
				// prefab array, and no tag is assigned to it.
				go = Singleton<Resource>.Instance.LoadInstance<GameObject>("Map/Prefabs/Object/giftbox");

				ObstacleType otype_character = go.AddComponent<ObstacleType>();
				otype_character.myType = ObstacleType.OBSTACLE_TYPE.IN_GAME_CHARACTER;
				break;
			}
			return go;
		}
		
		/// create new obstacle
		public static GameObject CreateRandomHomeless()
		{
			// Reseeds from whole seconds plus a value drawn for this call, so calls within the same
			// second still pick apart. The rest of the game goes on from that drawn value, restored
			// at the end.
			int nextSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			UnityEngine.Random.seed = (int)Time.time + nextSeed;

			GameObject go = null;
			// Int Random.Range excludes 3, so under the new seed each of the three walkers has an
			// equal one-in-three chance.
			switch(UnityEngine.Random.Range(0, 3)) {
			case 0:	go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_1);	break;
			case 1:	go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_2);	break;
			case 2:	go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_3);	break;
			}
			
			UnityEngine.Random.seed = nextSeed;
			return go;
		}

		/// create new obstacle
		public static GameObject CreateObstacleOnForest()
		{
			// Uses the same reseeding as CreateRandomHomeless. The drawn value plus whole seconds
			// decides this call, and the drawn value becomes the seed afterwards.
			int nextSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			UnityEngine.Random.seed = (int)Time.time + nextSeed;

			GameObject go = null;
			
			// Obstacle Percentage
			int gemProb = (int)Singleton<GameMain>.Instance.CurrentCharBase.ability.gainGems;
			// gemProb is the gainGems ability truncated to an integer. The draw spans 74 + gemProb
			// values, split at 70, 73 and 74. Trees take about 70 of them, the next band creates
			// nothing, a narrow band gives an in-game character, and the last gemProb values give
			// a jewel. With gainGems 6 the draw covers 80 values, and about 6 of them give a
			// jewel. With gainGems 0 the jewel band is empty.
			int rand = UnityEngine.Random.Range(0, 74 + gemProb);
            if (Util.Range(rand, 0, 70)) {                         	// tree
                go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.TREE_1);
            } else if (Util.Range(rand, 70, 73)) {
			} else if (Util.Range(rand, 73, 74)) {
				go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.IN_GAME_CHARACTER);
			}else if (Util.Range(rand, 74, 74 + gemProb)) {
				go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.JUWEL);			// gems probability
			}

			UnityEngine.Random.seed = nextSeed;
			return go;
		}
		
		/// create new obstacle
		public static GameObject CreateObstacleOnWalkRoad()
		{
			// Unlike the forest picker, this one keeps the current random state and does not
			// reseed.
			GameObject go = null;
			
			// Obstacle Percentage
			int gemProb = (int)Singleton<GameMain>.Instance.CurrentCharBase.ability.gainGems;
			// The bands split at 60, 75, 80 and 80 + gemProb, giving trees, manholes, a band that
			// creates nothing, and jewels. With gainGems 20 the draw spans 100 values, which gives
			// about 60 trees, 15 manholes, 5 empty draws and 20 jewels per 100.
			int rand = UnityEngine.Random.Range(0, 80 + gemProb);
            if (Util.Range(rand, 0, 60)) {                         	// tree
                go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.TREE_1);
            } else if (Util.Range(rand, 60, 75)) {
                go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.MANHOLE);    // manhole
            } else if (Util.Range(rand, 75, 80)) {
            } else if (Util.Range(rand, 80, 80 + gemProb)) {
                go = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.JUWEL);			// gems probability
			}
            
			return go;
		}
		
		public static GameObject CreateObstacleRandom()
		{
			GameObject go = null;
			Debug.Log("CreateObjstacleRandom");
			return go;
		}
	}
}
