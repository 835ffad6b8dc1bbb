/*
 * Holds one generated map block, a strip of lanes listed in blockInfo.types, and the per-lane
 * objects spawned for it. After instance is set, CreateRealtimeObject places a check point,
 * homeless figures, moving-object controllers, rubble and obstacles. It then adds the block's lane
 * count to the static createdBlockCount. Static counters shared by all blocks schedule check
 * points and homeless figures by that global lane index, and ResetBlockCount restarts them. Each
 * frame, Update feeds lane positions to the car, raft and cable-car controllers; RewindPosition
 * shifts everything back along z, and Release destroys it all.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Talmeria.Pizza
{
	/// <summary>
	/// 게임 진행 블록 정보를 담는 구조체
	/// </summary>
	public class BlockElement {
		// 체크 포인트 최대/최소 생성 간격
		const int CHECKPOINT_MIN_DISTANCE = 50;
		/// <summary>
		/// Both bounds are 50, and Unity's integer Random.Range returns min when min equals max, so
		/// check points fall due exactly every 50 lanes.
		/// </summary>
		const int CHECKPOINT_MAX_DISTANCE = 50;
		// 홈리스 최대/최소 생성 간격
		const int HOMELESS_MIN_DISTANCE = 13;
		/// <summary>
		/// Integer Random.Range excludes the max, so gaps between homeless figures are 13 to 17
		/// lanes.
		/// </summary>
		const int HOMELESS_MAX_DISTANCE = 18;

		// 누적 생성 블록 카운트
		protected static int createdBlockCount = 0;

		// 체크 포인트 카운트
		protected static int nextCheckPointCount = 0;
		// 홈리스 카운트
		protected static int nextHomelessCountL = 0;
		/// <summary>
		/// Left and right sides keep separate schedules that both start at 0, so the first homeless
		/// figure on each side comes at the first eligible lane past index 15.
		/// </summary>
		protected static int nextHomelessCountR = 0;
		/// <summary>
		/// The count is in lanes, not blocks: each created block adds blockInfo.types.Length.
		/// </summary>
		public static int GetCreatedBlockCount(){
			return createdBlockCount;
		}

		public int prefabID;					// 블럭의 프리팹 ID(스테이지에 보여지게 될)
		public GameObject instance;				// 블럭 인스턴스
		public int depth;						// 블럭의 깊이 (어느 정도 깊이에서 생성되었는지의 정보)
		public BlockInfo blockInfo;				// 블럭 정보
		/// <summary>
		/// Indexed by lane like blockInfo.types; a slot stays null when its lane got no obstacle.
		/// </summary>
		public ObstacleInfo[] obstacles;		// 블럭 정보에 매칭되는 장애물 정보
		public GameObject checkPoint;
		/// <summary>
		/// cars, rafts and cableCars are lane-indexed arrays of types.Length, built on demand by
		/// CreateDynamicObject.
		/// </summary>
		public CarInfo[] cars = null;			// 도로 일 경우 자동차 정보
		public RaftInfo[] rafts = null;			// 강 일 경우 뗏목 정보
		public CableCarInfo[] cableCars = null;	// 익스트림 존일 경우 케이블카 정보

		/// <summary>
		/// Schedules the first check point at lane 50.
		/// </summary>
		public static void InitBlockElement()
		{
			CalcNextCheckPointCount(0);
		}

		public static void CalcNextCheckPointCount(int curBlockCount)
		{
			nextCheckPointCount = curBlockCount + Random.Range(CHECKPOINT_MIN_DISTANCE, CHECKPOINT_MAX_DISTANCE);
		}

		public static void CalcNextHomelessCountL(int curBlockCount)
		{
			nextHomelessCountL = curBlockCount + Random.Range(HOMELESS_MIN_DISTANCE, HOMELESS_MAX_DISTANCE);
		}

		public static void CalcNextHomelessCountR(int curBlockCount)
		{
			nextHomelessCountR = curBlockCount + Random.Range(HOMELESS_MIN_DISTANCE, HOMELESS_MAX_DISTANCE);
		}

		/// <summary>
		/// Call this before a new game's first block; the homeless schedules restart at 0 and the
		/// check point schedule at 50.
		/// </summary>
		public static void ResetBlockCount()
		{
			createdBlockCount = 0;
			nextCheckPointCount = 0;
			nextHomelessCountL = 0;
			nextHomelessCountR = 0;
			InitBlockElement();
		}

		/// <summary>
		/// 메모리 정리 함수
		/// </summary>
		public void Release () {
			// destroy block
			if(instance)
			{
				Object.Destroy(instance);
				instance = null;
			}
			// release cars
			if(cars != null && cars.Length > 0)
			{
				for(int i = 0; i < cars.Length; i++)
				{
					if(cars[i] != null)
					{
						// Each controller destroys its own objects before its slot is cleared, and
						// nulling the array lets a second Release pass without work.
						cars[i].Release();
						cars[i] = null;
					}
				}
				cars = null;
			}
			// release rafts
			if(rafts != null && rafts.Length > 0)
			{
				for(int i = 0; i < rafts.Length; i++)
				{
					if(rafts[i] != null)
					{
						rafts[i].Release();
						rafts[i] = null;
					}
				}
				rafts = null;
			}
			// release cable cars
			if(cableCars != null && cableCars.Length > 0)
			{
				for(int i = 0; i < cableCars.Length; i++)
				{
					if(cableCars[i] != null)
					{
						cableCars[i].Release();
						cableCars[i] = null;
					}
				}
				cableCars = null;
			}
			// release obstacles
			if(obstacles != null && obstacles.Length > 0)
			{
				for(int i = 0; i < obstacles.Length; i++)
				{
					if(obstacles[i] != null)
					{
						obstacles[i].Release();
						obstacles[i] = null;
					}
				}
				obstacles = null;
			}
			// release checkPoint
			if (checkPoint != null) {
				// The check point is destroyed separately because CreateCheckPoint only positions
				// it and never parents it to instance.
				Object.Destroy (checkPoint);
				checkPoint = null;
			}
		}

		/// <summary>
		/// 런타임 오브젝트 생성 함수
		/// </summary>
		public void CreateRealtimeObject () {
			// Create Check Point
			CreateCheckPoint();
			// Create Homeless
			CreateHomeless();
			// Create Dynamic Object
			CreateDynamicObject();
			// Create Static Object
			CreateStaticObject();
			// This runs only after every Create step, so all of them see the lane count from
			// before this block. Moving it earlier would shift every schedule by this block's
			// length.
			createdBlockCount += blockInfo.types.Length;
		}

		protected void CreateDynamicObject()
		{
			// A lane of a matching type gets its controller in the slot with the same index. The
			// array is allocated on the first match, so a block without such lanes keeps it null
			// and Update skips it.
			for(int i = blockInfo.types.Length - 1; i >= 0; i--)
			{
				switch(blockInfo.types[i])
				{
				case BlockInfo.BlockType.CAR:
					if(cars == null || cars.Length < 1)
					{
						cars = new CarInfo[blockInfo.types.Length];
					}
					if(cars[i] == null)
					{
						cars[i] = new CarInfo();
					}
					break;
				case BlockInfo.BlockType.RIVER:
					if(rafts == null || rafts.Length < 1)
					{
						rafts = new RaftInfo[blockInfo.types.Length];
					}
					if(rafts[i] == null)
					{
						rafts[i] = new RaftInfo();
					}
					break;
				case BlockInfo.BlockType.CABLE_CAR:
					if(cableCars == null || cableCars.Length < 1)
					{
						cableCars = new CableCarInfo[blockInfo.types.Length];
					}
					if(cableCars[i] == null)
					{
						cableCars[i] = new CableCarInfo();
					}
					break;
				}
			}
		}

		protected void CreateHomeless()
		{
			for(int i = blockInfo.types.Length - 1; i >= 0; i--)
			{
				// This is the global index of lane i, counted from the block origin, where lane
				// types.Length-1 sits. With 20 lanes made before and 3 lanes here, i=2 gives 20
				// and i=0 gives 22.
				int cur = createdBlockCount + (blockInfo.types.Length - 1 - i);

				if(nextHomelessCountL <= cur && cur > 15)
				{
					// The schedule advances even when this lane is not FOREST or WALK_ROAD, so a
					// due slot landing on another lane type is skipped rather than deferred.
					CalcNextHomelessCountL(cur);

					switch(blockInfo.types[i])
					{
					case BlockInfo.BlockType.FOREST:
					case BlockInfo.BlockType.WALK_ROAD:
						// Uses the same lane offset as Update: (types.Length-1-i) block depths
						// forward of the instance.
						Vector3 blockCenterPos = instance.transform.position + Vector3.forward * ((blockInfo.types.Length - 1 - i) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);
						List<Vector3> list = GetEmptyBlockLeft(blockCenterPos);
						// If both side columns are blocked, nothing is placed, and the next slot
						// is still 13 to 17 lanes away.
						if(list.Count > 0)
						{
							GameObject obj = ObstacleFactory.CreateRandomHomeless();
							obj.transform.position = list[UnityEngine.Random.Range(0, list.Count)];
						}

						break;
					}
				}

				if(nextHomelessCountR <= cur && cur > 15)
				{
					CalcNextHomelessCountR(cur);

					switch(blockInfo.types[i])
					{
					case BlockInfo.BlockType.FOREST:
					case BlockInfo.BlockType.WALK_ROAD:
						Vector3 blockCenterPos = instance.transform.position + Vector3.forward * ((blockInfo.types.Length - 1 - i) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);
						List<Vector3> list = GetEmptyBlockRight(blockCenterPos);
						if(list.Count > 0)
						{
							GameObject obj = ObstacleFactory.CreateRandomHomeless();
							obj.transform.position = list[UnityEngine.Random.Range(0, list.Count)];
						}
						
						break;
					}
				}
			}
		}

		/// <summary>
		/// Probes two columns, 3 and then 2 block widths left of the lane centre. A ray one block
		/// depth long is cast from 1.5 block depths up toward GetYZero of that spot. A column
		/// counts as free when the ray hits no collider, and its GetYZero point is added, so the
		/// list holds 0 to 2 points.
		/// </summary>
		public List<Vector3> GetEmptyBlockLeft(Vector3 blockCenterPos)
		{
			List<Vector3> list = new List<Vector3>(2);
			
			for(int i = 3; i > 1; i--)
			{
				Vector3 emptyPos = new Vector3(blockCenterPos.x - (i * Up.Singleton<MapEngine>.Instance.BlockSizeX), 1.5f * Up.Singleton<MapEngine>.Instance.BlockSizeZ, blockCenterPos.z);
				Vector3 dir = (Up.Util.GetYZero(emptyPos) - emptyPos).normalized;
				
				if(!Physics.Raycast(emptyPos, dir, 1.0f * Up.Singleton<MapEngine>.Instance.BlockSizeZ))
				{
					list.Add(Up.Util.GetYZero(emptyPos));
				}
			}
			
			return list;
		}

		/// <summary>
		/// Mirrors GetEmptyBlockLeft on the right side, in the same order.
		/// </summary>
		public List<Vector3> GetEmptyBlockRight(Vector3 blockCenterPos)
		{
			List<Vector3> list = new List<Vector3>(2);
			
			for(int i = 3; i > 1; i--)
			{
				Vector3 emptyPos = new Vector3(blockCenterPos.x + (i * Up.Singleton<MapEngine>.Instance.BlockSizeX), 1.5f * Up.Singleton<MapEngine>.Instance.BlockSizeZ, blockCenterPos.z);
				Vector3 dir = (Up.Util.GetYZero(emptyPos) - emptyPos).normalized;

				if(!Physics.Raycast(emptyPos, dir, 1.0f * Up.Singleton<MapEngine>.Instance.BlockSizeZ))
				{
					list.Add(Up.Util.GetYZero(emptyPos));
				}
			}
			
			return list;
		}

		protected void CreateStaticObject()
		{
			Vector3 pos = Vector3.zero;

			for(int i = blockInfo.types.Length - 1; i >= 0; i--)
			{
				int cur = createdBlockCount + i;

				// rubble *** -> 직접 동적으로 생성하기로 결정..
				if(blockInfo.types[i] == BlockInfo.BlockType.FOREST && Random.Range(0, 100) < 60)
				{
					// Offset uses (Length - (i + 1)), as CreateHomeless does: lane i counts from
					// the block's far end.
					pos = instance.transform.position + Vector3.forward
						* ((blockInfo.types.Length - (i + 1)) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);
					// Rubble gets a random x within 2.5 block widths either side and is parented
					// to instance, so it moves on rewind and is destroyed with the block.
					pos.x = Random.Range(-Up.Singleton<MapEngine>.Instance.BlockSizeX * 2.5f, Up.Singleton<MapEngine>.Instance.BlockSizeX * 2.5f);

					GameObject obj = RubbleFactory.CreateRubbleRandom();
					obj.transform.position = pos;
					obj.transform.parent = instance.transform;
				}

				switch(blockInfo.types[i])
				{
				case BlockInfo.BlockType.FOREST:
				case BlockInfo.BlockType.WALK_ROAD:
					// This roll is separate from the rubble roll, so a FOREST lane can get both
					// rubble and an obstacle.
					if(Random.Range(0, 100) < 60)
					{
						if(obstacles == null || obstacles.Length < 1)
						{
							obstacles = new ObstacleInfo[blockInfo.types.Length];
						}
						if(obstacles[i] == null)
						{
							pos = instance.transform.position + Vector3.forward * 
								((obstacles.Length - (i + 1)) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);

							obstacles[i] = new ObstacleInfo();
							// The last argument is true while fewer than 25 lanes were created
							// before this block.
							obstacles[i].AddNewObstacle(pos, blockInfo.types[i], createdBlockCount < 25);
						}
					}

					break;
				}
			}
		}
		
		protected void CreateCheckPoint()
		{
			List<Transform> checkPointList = new List<Transform>();
			
			// Every marker child is hidden on every block, even when no check point is due.
			for(int i = 0; i < instance.transform.childCount; i++)
			{
				Transform tmpTransform = instance.transform.GetChild(i);
				if(tmpTransform.name.Contains("CheckPoint"))
				{
					checkPointList.Add(tmpTransform);
					tmpTransform.gameObject.SetActive(false);
				}
			}

			// Not due yet: with the next check point scheduled at 50 and 40 lanes made, this block
			// gets none.
			if (nextCheckPointCount > createdBlockCount) {
				return;
			}
			
			// If a check point is due but this block has no markers, the schedule stays unchanged,
			// so the next block with markers takes it.
			if(checkPointList.Count > 0)
			{
				Transform tmpTrans = checkPointList[UnityEngine.Random.Range(0, checkPointList.Count)];

				checkPoint = CheckPointFactory.CreateCheckPointRandom();

				checkPoint.transform.position = tmpTrans.position;

				if(tmpTrans.position.x < 0)
				{
					// effect
					GameObject effect = Up.Singleton<Up.Resource>.Instance.LoadInstance<GameObject>("Effect/CheckPoint");
					effect.transform.parent = checkPoint.transform;
					effect.transform.localPosition = Vector3.zero;

					string path = "Effect/delivery_" + FontManager.GetTail();
					Texture tx = Up.Singleton<Up.Resource>.Instance.Load<Texture>(path);

					Transform title = Up.Util.FindChild(effect.transform, "title");
					// Setting mainTexture on sharedMaterial changes the material shared by every
					// renderer that uses it.
					title.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture = tx;
				}
				else
				{
					// effect
					GameObject effect = Up.Singleton<Up.Resource>.Instance.LoadInstance<GameObject>("Effect/CheckPoint");
					effect.transform.parent = checkPoint.transform;
					effect.transform.localPosition = Vector3.zero;

					string path = "Effect/delivery_" + FontManager.GetTail();
					Texture tx = Up.Singleton<Up.Resource>.Instance.Load<Texture>(path);

					Transform title = Up.Util.FindChild(effect.transform, "title");
					title.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture = tx;
				}

				// The next check point is due 50 lanes after the count from before this block.
				CalcNextCheckPointCount(createdBlockCount);
			}
		}

		/// <summary>
		/// 위치 되돌림 함수 (게임오버 후 재시작 or 보상형 광고 후 게임 진행시 사용함)
		/// </summary>
		public void RewindPosition(float REWIND_DISTANCE)
		{
			// block
			instance.transform.position += -Vector3.forward * REWIND_DISTANCE;
			
			// cars rewind
			if(cars != null && cars.Length > 0)
			{
				for(int i = 0; i < cars.Length; i++)
				{
					if(cars[i] != null)
					{
						cars[i].RewindPosition(REWIND_DISTANCE);
					}
				}
			}
			// rafts rewind
			if(rafts != null && rafts.Length > 0)
			{
				for(int i = 0; i < rafts.Length; i++)
				{
					if(rafts[i] != null)
					{
						rafts[i].RewindPosition(REWIND_DISTANCE);
					}
				}
			}
			// cable cars rewind
			if(cableCars != null && cableCars.Length > 0)
			{
				for(int i = 0; i < cableCars.Length; i++)
				{
					if(cableCars[i] != null)
					{
						cableCars[i].RewindPosition(REWIND_DISTANCE);
					}
				}
			}
			// obstacles rewind
			if(obstacles != null && obstacles.Length > 0)
			{
				for(int i = 0; i < obstacles.Length; i++)
				{
					if(obstacles[i] != null)
					{
						obstacles[i].RewindPosition(REWIND_DISTANCE);
					}
				}
			}
			// check point
			if (checkPoint != null) {
				checkPoint.transform.position += -Vector3.forward * REWIND_DISTANCE;
			}
		}

		public void Update()
		{
			// update car info
			if(cars != null && cars.Length > 0)
			{
				// Positions are recomputed from instance every frame, so after RewindPosition the
				// controllers follow the moved block. Obstacles get no per-frame update here.
				for(int i = 0; i < cars.Length; i++)
				{
					// calc position
					Vector3 pos = instance.transform.position + Vector3.forward
						* ((cars.Length - (i + 1)) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);

					if(cars[i] != null)
					{
						cars[i].Update(pos);
					}
				}
			}
			// update raft info
			if(rafts != null && rafts.Length > 0)
			{
				for(int i = 0; i < rafts.Length; i++)
				{
					// calc position
					Vector3 pos = instance.transform.position + Vector3.forward
						* ((rafts.Length - (i + 1)) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);

					if(rafts[i] != null)
					{
						rafts[i].Update(pos);
					}
				}
			}
			// update cable cars
			if(cableCars != null && cableCars.Length > 0)
			{
				for(int i = 0; i < cableCars.Length; i++)
				{
					// calc position
					Vector3 pos = instance.transform.position + Vector3.forward
						* ((cableCars.Length - (i + 1)) * Up.Singleton<MapEngine>.Instance.BlockSizeZ);

					if(cableCars[i] != null)
					{
						cableCars[i].Update(pos);
					}
				}
			}
		}
	}
}
