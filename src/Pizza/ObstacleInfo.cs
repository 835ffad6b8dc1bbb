/*
 * Keeps the obstacles placed on map blocks in a per-object list. AddNewObstacle finds free lanes
 * around a block centre with downward raycasts. It then asks ObstacleFactory for an obstacle that
 * suits the block type and moves it into one free lane chosen at random. RewindPosition shifts the
 * kept obstacles back along z and drops entries whose objects were destroyed. After Release, both
 * of the other calls return at once, and homeless-type obstacles are skipped by both rewind and
 * release.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class ObstacleInfo
	{
		private List<GameObject> instances = new List<GameObject>();				// obstacle instances
		
		public ObstacleInfo() {
		}
		
		/// release resource
		public void Release()
		{
			foreach(GameObject i_iter in instances) {
				if(i_iter != null && CheckHomeless(i_iter) == false)
					GameObject.Destroy(i_iter);
			}
			instances.Clear();
			// Set to null so that a later RewindPosition or AddNewObstacle call returns early.
			instances = null;
		}
		
		/// rewind position
		public void RewindPosition(float REWIND_DISTANCE)
		{
			if(instances == null)	return;
			
			List<int> removeIDs = new List<int>();
			for(int i = 0; i < instances.Count; i++) {
				if(instances[i] != null) {
					if (CheckHomeless(instances[i]) == false) {
						instances[i].transform.position += -1 * Vector3.forward * REWIND_DISTANCE;
					}
				}
				else {
					// Inserting at the front keeps the indices in descending order, so each
					// RemoveAt leaves the lower indices valid. For example, null entries at 1 and
					// 4 give the list [4, 1].
					removeIDs.Insert(0, i);
				}
			}
			for (int i = 0; i < removeIDs.Count; i++) {
				instances.RemoveAt(removeIDs[i]);
			}
		}

		protected bool CheckHomeless(GameObject go)
		{
			ObstacleType ot = go.GetComponent<ObstacleType>();
			// An object without an ObstacleType component counts as not homeless.
			if (ot == null)
				return false;
			
			if (ot.myType == ObstacleType.OBSTACLE_TYPE.HOMELESS 
				|| ot.myType == ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_1 
				|| ot.myType == ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_2 
				|| ot.myType == ObstacleType.OBSTACLE_TYPE.HOMELESS_WALK_3)
				return true;
			else return false;
		}

		/// add new obstacle
		public void AddNewObstacle(Vector3 blockCenterPos, BlockInfo.BlockType blockType, bool noGems = false)
		{
			if(instances == null)	return;
			
			List<Vector3> emptyPositions = GetEmptyBlockPositons(blockCenterPos);
			if(emptyPositions == null || emptyPositions.Count < 1) return;
			
            Vector3 randomPos = emptyPositions[UnityEngine.Random.Range(0, emptyPositions.Count)];

            GameObject go = null;
			switch(blockType) {
			case BlockInfo.BlockType.FOREST: go = ObstacleFactory.CreateObstacleOnForest(); break;
			case BlockInfo.BlockType.WALK_ROAD: go = ObstacleFactory.CreateObstacleOnWalkRoad(); break;
			default: go = ObstacleFactory.CreateObstacleRandom(); break;
			}
			
			// With noGems set, a jewel or in-game character is destroyed instead of placed, so the
			// block gets no obstacle from this call.
			if(noGems == true && go != null) {
				ObstacleType ot = go.GetComponent<ObstacleType>();
				if(ot != null) {
					if(ot.myType == ObstacleType.OBSTACLE_TYPE.JUWEL || ot.myType == ObstacleType.OBSTACLE_TYPE.IN_GAME_CHARACTER) {
						GameObject.Destroy(go);
						go = null;
						return;
					}
				}
			}
			if(go != null) {
				// Adds to the position rather than assigning it, so the prefab's own position acts
				// as an offset within the chosen lane.
				go.transform.position += randomPos;
                instances.Add(go);
			}
		}
		
		/// find empty block positions
		public static List<Vector3> GetEmptyBlockPositons(Vector3 blockCenterPos)
		{
			List<Vector3> emptyPositions = new List<Vector3>(8);
			// Checks seven lanes spaced one BlockSizeX apart and centred on the block, skipping
			// the middle one (i = 3), so at most six positions come back. With BlockSizeX 10 and a
			// centre at x 0, the lanes sit at x = -30, -20, -10, 10, 20 and 30.
			for(int i = 0; i < 7; i++) {
				if(i == 3) continue;
				
				Vector3 rayStartPoint = new Vector3(blockCenterPos.x - (Singleton<MapEngine>.Instance.BlockSizeX * 3.0f)
					+ i * Singleton<MapEngine>.Instance.BlockSizeX, 1.5f * Singleton<MapEngine>.Instance.BlockSizeZ, blockCenterPos.z);
				Vector3 dir = (Util.GetYZero(rayStartPoint) - rayStartPoint).normalized;
				
				RaycastHit rayHitInfo;
				// The ray starts 1.5 BlockSizeZ high and runs for one BlockSizeZ. A lane counts as
				// empty only when the ray hits nothing.
				if(Physics.Raycast(rayStartPoint, dir, out rayHitInfo, 1.0f * Singleton<MapEngine>.Instance.BlockSizeZ) == false)
					emptyPositions.Add(Util.GetYZero(rayStartPoint));
			}
			return emptyPositions;
		}
	}
}
