/*
 * Holds raft prefab references in a static list and builds raft instances from them.
 * LoadRaftPrefabs must run before CreateRaftRandom, which indexes that list. Each raft gets an
 * ObjectScale whose Size is its length in blocks. GetObjectSize reads that value back so RaftInfo
 * can test for overlap and space rafts apart.
 */
using UnityEngine;
using System.Collections.Generic;

using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class RaftFactory
	{
		public enum RaftDir { RIGHT = 0, LEFT, }
				
		/// <summary>
		/// Index 0 holds river_wood and indices 1 to 3 hold the three ship prefabs, in load order.
		/// </summary>
		protected static List<GameObject> raftPrefabs = new List<GameObject>();
				
		/// load raft prefabs
		public static void LoadRaftPrefabs()
		{	
			// Clearing first keeps a repeated load from appending a second set of prefabs to the
			// list.
			ReleaseRaftPrefabs();

			CharManager.ConceptType charConcept = Singleton<CharManager>.Instance.CurConcept;
			raftPrefabs.Add(Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/river_wood"));
			raftPrefabs.Add(Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/ship_1"));
			raftPrefabs.Add(Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/ship_2"));
			raftPrefabs.Add(Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/ship_3"));
		}
		
		/// release raft prefabs
		public static void ReleaseRaftPrefabs()
		{
			for(int i = 0; i < raftPrefabs.Count; i++) {
				raftPrefabs[i] = null;
			}
			raftPrefabs.Clear();
		}
		
		public static GameObject CreateRaftRandom(RaftDir dir, float scale)
		{
			int randomSeed = UnityEngine.Random.Range(0, 100);
			GameObject raftMesh = null;	

			if(randomSeed <= 100) {
                raftMesh = UnityEngine.Object.Instantiate(raftPrefabs[0]);
				raftMesh.AddComponent<ObjectScale>().Size = scale;
				// Only the x axis is multiplied by scale; y and z keep the prefab's own values.
				raftMesh.transform.localScale = new Vector3(raftMesh.transform.localScale.x * scale, raftMesh.transform.localScale.y, raftMesh.transform.localScale.z);
				
				// Makes one child per whole block of length, because the float scale is truncated
				// (2.5 would give two children).
				for(int i = 0; i < (int)scale; i++) {
					GameObject arriveDummy = new GameObject("arriveDummy_" + i);
                    arriveDummy.gameObject.tag = TagManager.GetTagStr(TagManager.Tag.RiverWood);
					arriveDummy.transform.parent = raftMesh.transform;
					// The local x puts each child at the centre of its block cell, and dividing by
					// scale undoes the parent's x stretch. With scale 3 and BlockSizeX 10, i = 0,
					// 1, 2 give -3.33, 0 and 3.33. The stretch turns these into -10, 0 and 10 when
					// the prefab's own x scale is 1.
					arriveDummy.transform.localPosition = new Vector3((scale * Singleton<MapEngine>.Instance.BlockSizeX * -0.5f + i * Singleton<MapEngine>.Instance.BlockSizeX + Singleton<MapEngine>.Instance.BlockSizeX * 0.5f) / scale, 0.0f, 0.0f);
					arriveDummy.transform.localEulerAngles = Vector3.zero;
					
					BoxCollider arriveCol = arriveDummy.AddComponent<BoxCollider>();
					// Each child's box sits 1.05 block widths behind it on local z and is two
					// block widths deep.
					arriveCol.center = new Vector3(0.0f, 0.0f, -(Singleton<MapEngine>.Instance.BlockSizeX * 1.05f));
                    arriveCol.size = new Vector3(Singleton<MapEngine>.Instance.BlockSizeX, Singleton<MapEngine>.Instance.BlockSizeX,
					                     Singleton<MapEngine>.Instance.BlockSizeX * 2.0f);
				}
			}
            else {
                if (randomSeed < 87) {
                    raftMesh = UnityEngine.Object.Instantiate(raftPrefabs[3]);
                    raftMesh.AddComponent<ObjectScale>().Size = 4;
                }
                else if (randomSeed < 94) {
                    raftMesh = UnityEngine.Object.Instantiate(raftPrefabs[2]);
                    raftMesh.AddComponent<ObjectScale>().Size = 3;
                }
                else {
                    raftMesh = UnityEngine.Object.Instantiate(raftPrefabs[1]);
                    raftMesh.AddComponent<ObjectScale>().Size = 2;
                }
                raftMesh.transform.position = new Vector3(0, 0.12f, 0);
                if (dir == RaftDir.LEFT)
                    raftMesh.transform.localEulerAngles += new Vector3(0.0f, 180.0f, 0.0f);
            }

			return raftMesh;
		}
		
		public static float GetObjectSize(GameObject raftInstance)
		{
			ObjectScale os = raftInstance.GetComponent<ObjectScale>();
			// An object without an ObjectScale counts as one block long.
			if(os)	return os.Size;
			else 	return 1.0f;	// default size
		}
	}
}
