/*
 * Runs one lane of rafts. At construction it picks a travel direction and a speed. It then spawns
 * rafts at a fixed distance to one side on a randomized timer and moves them across every frame.
 * Update must be called every frame with the current block position, because spawning, movement
 * and removal are all driven from it. Two static fields carry the last lane's direction and speed
 * over to the next RaftInfo created, so lanes built one after another differ.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class RaftInfo
	{
		/// <summary>
		/// Shared by all instances. Holds the speed of the most recently constructed lane and
		/// starts at 1.0.
		/// </summary>
		private static float beforeSpeed = 1.0f;
		private static RaftFactory.RaftDir beforeDir = RaftFactory.RaftDir.LEFT;
		
		private RaftFactory.RaftDir dir;
		private float nextTime;
		private List<GameObject> instances = new List<GameObject>();		
		private float speed = 1.0f;		
		
		public static float MinSpeed() { return 35.2f; }
		public static float MaxSpeed() { return 71.4f; }
		
		public float Speed {
			get { return speed; }
		}
		
		public RaftFactory.RaftDir Dir { get { return dir; } }
			
		public RaftInfo() {
			InitRaftStates();
			// A random start delay of up to one second staggers the first spawns of lanes that are
			// built together.
			nextTime = Time.time + UnityEngine.Random.Range(0.0f, 1.0f);
		}
		
		/// release resources
		public void Release()
		{
			// After Release the list is null, so RewindPosition returns at once and Update no
			// longer moves or removes rafts.
			if(instances == null)	return;
			
			foreach(GameObject i_iter in instances) {
				if(i_iter != null)	GameObject.Destroy(i_iter);
			}
			instances.Clear();
			instances = null;
		}
			
		public void RewindPosition(float REWIND_DISTANCE)
		{
			if(instances == null)	return;
				
			for(int i = 0; i < instances.Count; i++) {
				instances[i].transform.position += -1 * Vector3.forward * REWIND_DISTANCE;
			}
		}
		
		public void Update(Vector3 curBlockPos)
		{
            if (instances != null) {
                MoveRafts();
				// Movement and removal run before spawning, so a raft added in this frame starts
				// moving in the next one.
				DestoryArrivedRafts(curBlockPos, 312.0f);
			}

            if (nextTime < Time.time) {
                AddNewRaft(curBlockPos, 312.0f);

                // The interval is 0.4 + max(random(speed/B * 0.2, speed/B * 0.4), 1) seconds, so
                // it is never under 1.4 s. With speed 50 and BlockSizeX 10 the random part spans 1
                // to 2, giving 1.4 to 2.4 s.
                nextTime = Time.time + 0.4f + Mathf.Max(UnityEngine.Random.Range(speed / Singleton<MapEngine>.Instance.BlockSizeX * 0.2f, speed / Singleton<MapEngine>.Instance.BlockSizeX * 0.4f), 1.0f);
            }
		}
		
		protected float GetConsecutiveRaftSpeed(float beforeSpeed, bool sameDir)
		{
			float speed = 0.0f;
			if(sameDir == false) return UnityEngine.Random.Range(MinSpeed(), MaxSpeed());
				
			for(int i = 0; i < 20; i++) {
				speed = UnityEngine.Random.Range(MinSpeed(), MaxSpeed());
				// For a lane going the same direction as the last one, up to 20 draws look for a
				// speed at least 27.3 away from the previous speed. With the initial previous
				// speed of 1.0, the first draw always passes. If every draw fails, the result is
				// the previous speed plus 27.3. For example, after 53 no value in 35.2 to 71.4 is
				// far enough, so the result is 80.3.
				if(Mathf.Abs(speed - beforeSpeed) >= 27.3f) return speed;
			}
			return beforeSpeed + 27.3f;
		}
		
		protected void InitRaftStates()
		{
			dir = (UnityEngine.Random.Range(0, 2) == 0 ? RaftFactory.RaftDir.LEFT : RaftFactory.RaftDir.RIGHT);
			// Direction is drawn first because the speed rule depends on whether it matches the
			// previous lane.
			speed = GetConsecutiveRaftSpeed(beforeSpeed, (dir == beforeDir));
			
			beforeSpeed = speed;
			beforeDir = dir;
		}
		
		/// 现在rafOne 和 raftTwo 是否重叠
		protected bool IsOverlapObject(GameObject one, GameObject two)
		{
			// Treats each raft as an x span that is Size block widths long and centred on its
			// position. Touching ends count as overlap, and the last two tests catch the second
			// span lying wholly inside the first.
			float colSizeOne = RaftFactory.GetObjectSize(one) * Singleton<MapEngine>.Instance.BlockSizeX;
            float colSizeTwo = RaftFactory.GetObjectSize(two) * Singleton<MapEngine>.Instance.BlockSizeX;

			float oneMinus = one.transform.position.x - colSizeOne * 0.5f;
			float onePlus = one.transform.position.x + colSizeOne * 0.5f;
			
			float twoMinus = two.transform.position.x - colSizeTwo * 0.5f;
			float twoPlus = two.transform.position.x + colSizeTwo * 0.5f;

			if((oneMinus >= twoMinus && oneMinus <= twoPlus)
				|| (onePlus >= twoMinus && onePlus <= twoPlus)
				|| (twoMinus >= oneMinus && twoMinus <= onePlus)
				|| (twoPlus >= oneMinus && twoPlus <= onePlus))
				return true;
			else
				return false;
		}
		
		protected void AddNewRaft(Vector3 curBlockPos, float raftInitPos)
		{
			// Integer Random.Range excludes 4, so scale is 2 or 3.
			float scale = UnityEngine.Random.Range(2, 4);
			GameObject raft = RaftFactory.CreateRaftRandom(dir, scale);

			if(dir == RaftFactory.RaftDir.RIGHT) {
				// A right-moving raft starts raftInitPos units to the left, and a left-moving one
				// starts the same distance to the right.
				Vector3 raftPos = curBlockPos + Vector3.left * raftInitPos;
				raftPos.y = raft.transform.position.y;
				raft.transform.position = raftPos;
				
				if(instances.Count > 0) {
					// Only the most recently added raft is checked. On overlap, the new raft moves
					// behind it so their centres are newSize*B/2 + preSize*B + B apart. For sizes
					// 2 and 3 with B 10, that is 50.
					GameObject pre = instances[instances.Count - 1];
					if (IsOverlapObject(raft, pre)) {
						raftPos.x = pre.transform.position.x - RaftFactory.GetObjectSize(raft) * Singleton<MapEngine>.Instance.BlockSizeX * 0.5f - (RaftFactory.GetObjectSize(pre) * Singleton<MapEngine>.Instance.BlockSizeX + Singleton<MapEngine>.Instance.BlockSizeX * 1.0f);
						raft.transform.position = raftPos;
					}
				}
			}
			else {
				Vector3 raftPos = curBlockPos + Vector3.right * raftInitPos;
				raftPos.y = raft.transform.position.y;
				raft.transform.position = raftPos;
				
				if(instances.Count > 0) {
					GameObject pre = instances[instances.Count - 1];
					if (IsOverlapObject(raft, pre)) {
						raftPos.x = pre.transform.position.x + RaftFactory.GetObjectSize(raft) * Singleton<MapEngine>.Instance.BlockSizeX * 0.5f + (RaftFactory.GetObjectSize(pre) * Singleton<MapEngine>.Instance.BlockSizeX + Singleton<MapEngine>.Instance.BlockSizeX * 1.0f);
						raft.transform.position = raftPos;
					}
				}
			}
			instances.Add(raft);
		}
		
		public Vector3 GetDeltaMove()
		{
			// Moves speed units per second along x, scaled by the frame time.
			return ((dir == RaftFactory.RaftDir.RIGHT) ? Vector3.right : Vector3.left) * Time.deltaTime * speed;
		}
		
		
		protected void MoveRafts()
		{
			for(int i = 0; i < instances.Count; i++) {
				instances[i].transform.position += GetDeltaMove();
			}
		}
		
		/// destory arrived rafts
		protected void DestoryArrivedRafts(Vector3 curBlockPos, float limitDistance)
		{
			for(int i = 0; i < instances.Count; i++) {
				// Removes rafts farther than limitDistance from curBlockPos. RemoveAt shifts the
				// later indices, so the scan restarts by recursion, one level per removed raft.
				if(Vector3.Distance(instances[i].transform.position, curBlockPos) > limitDistance) {
					if(instances[i] != null)	GameObject.Destroy(instances[i]);
					instances.RemoveAt(i);
					
					DestoryArrivedRafts(curBlockPos, limitDistance);
					break;
				}
			}
		}		
	}
}
