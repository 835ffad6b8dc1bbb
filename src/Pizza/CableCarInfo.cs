/*
 * Runs the cable cars crossing one lane. On its first call, Update picks a direction and speed,
 * which then stay fixed for this lane. On each call it moves the cars sideways, destroys those
 * more than 312 units from the lane, and every 6 to 12 seconds spawns a new car 312 units to the
 * side. Static fields carry the previous lane's choice so that consecutive lanes differ.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Talmeria.Pizza
{
	/// <summary>
	/// 블럭에 따라 생성된 케이블 카 정보 클래스
	/// </summary>
	public class CableCarInfo
	{
		/// <summary>
		/// Shared by all instances: the last chosen speed and direction, which the next lane's
		/// InitCableCarStates reads.
		/// </summary>
		static float beforeSpeed = 1.0f;
		static CableCarFactory.CableCarDir beforeDir = CableCarFactory.CableCarDir.LEFT;
		public static float MinSpeed ()
		{

			return 31.0f;
		}

		public static float MaxSpeed ()
		{

			return 75.0f;
		}

		List<GameObject> instances = new List<GameObject>();
		// 방향
		CableCarFactory.CableCarDir dir;
		// 다음번 생성할 타이밍
		float nextTime;
		// 이동 속도
		float speed = 1.0f;

		/// <summary>
		/// 메모리 정리 함수
		/// </summary>
		public void Release()
		{
			foreach(GameObject item in instances)
			{
				if(item != null)
				{
					Object.Destroy(item);
				}
			}
			instances.Clear();
			instances = null;
		}

		/// <summary>
		/// 위치 되돌림 함수 (게임오버 후 재시작 or 보상형 광고 후 게임 진행시 사용함)
		/// </summary>
		public void RewindPosition (float REWIND_DISTANCE)
		{
			// instances
			if (instances != null)
			{
				for(int i = 0; i < instances.Count; i++)
				{
					instances[i].transform.position += -Vector3.forward * REWIND_DISTANCE;
				}
			}
		}

		/// <summary>
		/// 업데이트 함수
		/// </summary>
		public void Update (Vector3 curBlockPos)
		{
			// update time
			if(Up.Util.Same(nextTime, 0.0f))
			{
				InitCableCarStates();
				nextTime = Time.time + Random.Range(0.0f, 0.5f);
			}

			// cars destroy
			if(instances != null)
			{
				MoveCableCars();
				DestoryArrivedCableCars(curBlockPos, 312.0f);
			}
			
			// new car
			if(nextTime < Time.time)
			{
				AddNewCableCar(curBlockPos, 312.0f);
				
				nextTime = Time.time + Random.Range(6.0f, 12.0f);
			}
		}
		
		/// <summary>
		/// A different direction takes any speed from 31 to 75. The same direction gets up to 20
		/// draws to find a speed at least 15.6 away from the previous one; if none qualifies, it
		/// returns previous plus 15.6, so 70 gives 85.6.
		/// </summary>
		protected float GetConsecutiveCableCarSpeed (float beforeSpeed, bool sameDir)
		{
			float speed = 0.0f;

			if(!sameDir)
			{
				return Random.Range(MinSpeed (), MaxSpeed ());
			}
			
			for(int i = 0; i < 20; i++)
			{
				speed = Random.Range(MinSpeed (), MaxSpeed ());
				if(Mathf.Abs(speed - beforeSpeed) >= 15.6f)
				{
					return speed;
				}
			}
			
			return beforeSpeed + 15.6f;
		}

		protected void InitCableCarStates ()
		{
			dir = Random.Range(0, 2) == 0 ? CableCarFactory.CableCarDir.LEFT : CableCarFactory.CableCarDir.RIGHT;
			speed = GetConsecutiveCableCarSpeed(beforeSpeed, beforeDir == dir);
			beforeSpeed = speed;
			beforeDir = dir;
		}

		protected void AddNewCableCar (Vector3 curBlockPos, float carInitPos)
		{
			GameObject obj = CableCarFactory.CreateCableCarRandom(dir);
			instances.Add(obj);
			
			if(dir == CableCarFactory.CableCarDir.RIGHT)
			{
				// RIGHT cars start on the left and move right; LEFT cars do the reverse.
				obj.transform.position = curBlockPos + Vector3.left * carInitPos;
			}
			else
			{
				obj.transform.position = curBlockPos + Vector3.right * carInitPos;
			}
		}
		
		protected void MoveCableCars ()
		{
			for(int i = 0; i < instances.Count; i++)
			{
				if(dir == CableCarFactory.CableCarDir.RIGHT)
				{
					instances[i].transform.position += Vector3.right * Time.deltaTime * speed;
				}
				else
				{
					instances[i].transform.position += Vector3.left * Time.deltaTime * speed;
				}
			}
		}

		protected void DestoryArrivedCableCars (Vector3 curBlockPos, float limitDistance)
		{
			for(int i = 0; i < instances.Count; i++)
			{
				if(Vector3.Distance(instances[i].transform.position, curBlockPos) > limitDistance)
				{
					if(instances[i] != null)
					{
						Object.Destroy(instances[i]);
					}
					instances.RemoveAt(i);
					// After a removal the scan restarts from the beginning so indices stay valid,
					// and it ends once no car is beyond the limit.
					DestoryArrivedCableCars(curBlockPos, limitDistance);
					return;
				}
			}
		}
	}
}
