/*
 * Keeps a strip of terrain blocks laid end to end along z, placed one after another from preset
 * prefabs picked by a seeded random generator under neighbour rules. Each frame it drops blocks at
 * the front that are far from the camera and appends more ahead of it. When the camera passes a
 * fixed z, it shifts everything back by that distance. It maps a world z to a block row to answer
 * type, raft and river queries. It also tracks spawned NPCs for proximity checks and music. Start
 * must load presets before InitBlocks, which finally enables Update. Respawn tears everything down
 * and rebuilds it the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Talmeria.Up;
using Talmeria.Modules.Util;

namespace Talmeria.Pizza {
	public class MapEngine : Talmeria.Up.Singleton<MapEngine>
	{
		#region Constant
		/// <summary>
		/// Blocks made by the first, name-filtered batch in InitBlocks.
		/// </summary>
		public const int INIT_BLOCK_COUNT = 10;
		private const int MAX_HISTORY_BLOCK_COUNT = 100;
		/// <summary>
		/// Blocks appended each time AddExpectNeedBlocks finds the last block close to the camera.
		/// </summary>
		private const int ADD_EXPECT_BLOCK_COUNT = 15;
		/// <summary>
		/// Size of the unfiltered second batch in InitBlocks, so a fresh map has 10 + 15 = 25
		/// blocks.
		/// </summary>
		private const int MAX_REMAIN_BLOCK_COUNT = 15;

		private const float MAX_VALID_BLOCK_X = 3.4f;               // 블록은 최대 -3...0...3사이 (중앙은 0) 따라서 길이는 6이고 몬스터가 타죽지 않기위해 간격을 두면 3.4이여야한다.
		private const int MAX_VALID_BLOCK_Z = 3;                    // 횡단보도로 멀리떨어지면 체크

		private const int MAX_BLOCK_WIDTH = 6;                      // 블록은 6의 넓이를 가진다 -3...0...+3
		private const float BLOCK_Z_SIZE = 39f;
		private const float BLOCK_X_SIZE = 39f;
		/// <summary>
		/// A front block whose origin is farther than this from the camera is released.
		/// </summary>
		private const float BLOCK_RELEASE_DISTANCE = 1500.0f;
		/// <summary>
		/// More blocks are appended once the last block's origin is closer than this to the camera.
		/// </summary>
		private const float BLOCK_EXPECT_DISTANCE = 325.0f;
		/// <summary>
		/// Once the camera's z exceeds this, the rewind event shifts the blocks, camera, effect and
		/// next-block z back by this same amount.
		/// </summary>
		private const float REWIND_DISTANCE = 62400f;		// 39 * 1600
		/// <summary>
		/// Z of the first block's origin: -780 / 39 = 20 rows behind zero.
		/// </summary>
		private const float INIT_BLOCK_Z = -780f;
		#endregion

		#region Privates
		/// <summary>
		/// Prefabs for the current concept; BlockElement.prefabID indexes into this array.
		/// </summary>
		private GameObject[] blockPreset;
		private GameObject effectTimeOut;
		private AudioClip auTimeOut;

		/// <summary>
		/// Ordered by z: index 0 is the rearmost block, and FindBlockIndex and CanGo measure from
		/// its origin.
		/// </summary>
		private List<BlockElement> blockList 				= new List<BlockElement>();	// realtimeInfo는 Empty이고 무조건 존재하는경우, 갱신된다.
		private List<GameObject> dynamicNPCs 				= new List<GameObject>();

		/// <summary>
		/// Set by InitBlocks; until then Update does nothing.
		/// </summary>
		private bool initMapEngine 							= false;
		/// <summary>
		/// Z where the next block is placed, advanced by depth * 39 for each block added.
		/// </summary>
		private float curBlockZ 							= INIT_BLOCK_Z;

		/// <summary>
		/// Earliest Time.time at which UpdateTimeOutNPC runs again.
		/// </summary>
		private float timeOutNPCUpdateTime 					= 0f;

		/// <summary>
		/// Concept whose presets are loaded; Event_Respawn reloads only when the current concept
		/// differs.
		/// </summary>
		private CharManager.ConceptType loadedConcept 		= CharManager.ConceptType.NONE;

		/// <summary>
		/// State for rand, reset in InitBlocks so every rebuild replays the same draws.
		/// </summary>
		private uint seed = 123456789;
		protected float lionCryTime;
		#endregion

		#region public attributes
		public float BlockSizeZ
		{
			get { return MapEngine.BLOCK_Z_SIZE; }
		}

		public float BlockSizeX
		{
			get { return MapEngine.BLOCK_X_SIZE; }
		}

		public float MaxValidBlockX
		{
			// 3.4 * 39 = 132.6 world units either side of x = 0.
			get { return MapEngine.MAX_VALID_BLOCK_X * MapEngine.BLOCK_X_SIZE; }
		}
		
		/// <summary>
		/// 3 * 39 = 117 world units.
		/// </summary>
		public float MaxValidBlockZ
		{
			get { return MapEngine.MAX_VALID_BLOCK_Z * MapEngine.BLOCK_X_SIZE; }
		}

		public int MaxBlockWidth
		{
			get { return MapEngine.MAX_BLOCK_WIDTH; }
		}
		#endregion

		#region Unity event functions
		/// <summary>
		/// LoadBlockPreset must run before InitBlocks, which draws from blockPreset. The effect is
		/// loaded hidden before the rewind handler is registered, because RewindPosition moves it.
		/// </summary>
		private void Start()
		{
			LoadMapObjectPrefabs();

			BlockElement.InitBlockElement();
            Singleton<SoundRiverControl>.Create();
			LoadBlockPreset();
			InitBlocks();
			effectTimeOut = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/TimeOutNPC");
			Singleton<Effect>.Instance.HideEffect(effectTimeOut);
			auTimeOut = Singleton<Resource>.Instance.Load<AudioClip>("SFX/Explosion1");
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.REWIND_POSITION, Event_RewindPosition);
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.RESPAWN, Event_Respawn);
		}

		private void Update()
		{
			if(!initMapEngine) return;

			// After a rewind the camera is 62400 units farther back, so this fires only once per
			// crossing; for example, z 62410 becomes 10. It is skipped while the character is
			// dead.
			if( Singleton<Talmeria.Up.Camera>.Instance.Main.transform.position.z > MapEngine.REWIND_DISTANCE 
				&& !Singleton<GameMain>.Instance.CurrentCharBase.IsDeath() ) {
				Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.REWIND_POSITION, MapEngine.REWIND_DISTANCE);
			}
			// Front blocks are released before checking whether more are needed ahead, and the
			// surviving blocks are updated last.
			RemoveUnusedBlocks();
			AddExpectNeedBlocks();
			UpdateTimeOutNPC();

			for(int i = 0; i < blockList.Count; i++) {
				blockList[i].Update();
			}
		}
		#endregion

		#region Private member functions
		/// <summary>
		/// Also rerun by Event_Respawn when the concept changes.
		/// </summary>
		protected void LoadMapObjectPrefabs()
		{
			CarFactory.LoadCarPrefabs();
			RaftFactory.LoadRaftPrefabs();
			CableCarFactory.LoadCableCarPrefabs();
			ObstacleFactory.LoadObstaclePrefabs();
			CheckPointFactory.LoadCheckPointPrefabs();
			RubbleFactory.LoadRubblePrefabs();
		}


		/// <summary>
		/// 현재 my위치에서 goal위치로 갈 수 있는지 아닌지를 판단해주는 함수
		/// 장애물, 몬스터등 다양한 변수가 있다.
		/// </summary>
		/// <returns>가능하면 true, 불가능하면 false</returns>
		public bool CanGo(Vector3 curCharPos, Vector3 goalPos, float heightAdjust, GameObject walker = null)
		{
			// 유효하지 않은 범위의 goal위치
			if( Mathf.Abs(goalPos.x) > MaxValidBlockX ) {
				// Goals beyond ±132.6 on x are never reachable.
				return false;
			}
			// The goal must lie at least 3 units past the rear block's origin.
			if( goalPos.z - blockList[0].instance.transform.position.z < MAX_VALID_BLOCK_Z ) {
				return false;
			}

			// Both points are raised by heightAdjust, so the ray runs at that height instead of
			// along the ground.
			curCharPos = Util.GetYAdjust(curCharPos, heightAdjust);
			goalPos = Util.GetYAdjust(goalPos, heightAdjust);
			Vector3 v = (goalPos - curCharPos).normalized;
			// The ray is one block long (39) in the goal's direction, whatever the real distance,
			// and every hit along it is collected.
			RaycastHit[] hit = Physics.RaycastAll(curCharPos, v, BlockSizeZ);

			if( hit == null || hit.Length < 1 ) {
				return true;
			}

			// Any hit not on the skip lists blocks the move, so the order of the hits does not
			// matter.
			bool canGo = true;
			for(int i = 0; i < hit.Length; i++ ) {
				/// walker가 homeless인 경우, 도둑과는 충돌하지 않음.
				if( walker != null && walker.tag == TagManager.GetTagStr(TagManager.Tag.Homeless) 
					&& hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.Thief) ) {
					continue;
				}
				/// walker의 tag가 vehicle등 예외처리된경우 충돌하지 않음.
				if( hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.Vehicle) 
					|| hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.CharObject) 
					|| hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.Character)
					|| hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.Fugitive)
					|| hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.Juwel)
					|| hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.CharIcon)
					|| hit[i].transform.tag == TagManager.GetTagStr(TagManager.Tag.CheckPoint) ) {
					continue;
				}
				/// 우선 장애물로 판단.
				canGo = false;
				break;
			}
			return canGo;
		}

		/// <summary>
		/// Rounds the z offset from the rear block's origin to the nearest row, then walks the
		/// blocks, summing their depths, until that row falls inside one. For example, with the
		/// rear block at -780 and z = -700, the offset is 80: 80 / 39 = 2, and 80 % 39 = 2 is not
		/// above 19.5, so the row is 2. If the first block's depth is 3, the result is list 0, info
		/// 3 - 1 - 2 = 0.
		/// </summary>
		protected bool FindBlockIndex(Vector3 curCharPos, out int listIndex, out int infoIndex)
		{
			if( blockList == null || blockList.Count <1 ) {
				listIndex = -1;
				infoIndex = -1;
				return false;
			}
			float beStartPosZ = blockList[0].instance.transform.position.z;
			// The offset is cast to int before dividing. Small negative offsets down to -38 give
			// row 0, because the remainder is then negative and never rounds up. An offset of -50
			// gives row -1, which matches no block.
			int index = (int)(curCharPos.z - beStartPosZ) / (int)BlockSizeZ;
			if( ( ( curCharPos.z - beStartPosZ )  % BlockSizeZ ) > BlockSizeZ*.5f )
				index++;

			int depth = 0;
			for(int i = 0; i < blockList.Count; i ++) {
				if( index >= depth && index < depth +blockList[i].depth ) {
					listIndex = i;
					// Rows inside a block count from its far end, so the row nearest the origin
					// gets the highest index.
					infoIndex = blockList[i].depth -1 - (index-depth);
					return true;
				}
				depth += blockList[i].depth;
			}
			// Z beyond the last block's far end finds nothing.
			listIndex = -1;
			infoIndex = -1;
			return false;
		}

        /// <summary>
        /// 현재 캐릭터의 위치로 blockIndex를 찾아, blockInfo에서 index로 현재 캐릭터의 타입을 파악한다.
        /// </summary>
		public BlockInfo.BlockType GetBlockType(Vector3 curCharPos)
		{
			int listIndex = -1;
			int infoIndex = -1;
			/// curCharPos에 해당하는 BlockElement의 index를 획득한다.
			if( FindBlockIndex(curCharPos, out listIndex, out infoIndex) ) {
				// The same reversed row index addresses the types array.
				return blockList[listIndex].blockInfo.types[ infoIndex ];
			}
			/// 못 찾는 경우, type.max 반환.
			return BlockInfo.BlockType.BLOCK_TYPE_MAX;
		}

		public void BrightCurrentBlock(Vector3 curPos)
		{
			int listIndex = -1;
			int infoIndex = -1;
			/// curCharPos에 해당하는 BlockElement의 index를 획득한다.
			if( FindBlockIndex(curPos, out listIndex, out infoIndex) ) {
				// Renderer.material gives each renderer its own material instance, so the red tint
				// affects only this block. Nothing here restores the colour.
				Renderer[] rens = blockList[listIndex].instance.GetComponentsInChildren<Renderer>();
				for(int i = 0;i < rens.Length; i ++ ) {
					rens[i].material.SetColor("_Color", Color.red);
				}

			}
		}

        /// <summary>
        /// 현재 캐릭터의 위치로 blockIndex를 찾아, blockElement에서 블록을 할당 받는다. raftIndex와 동일한 index값
        /// </summary>
		public RaftInfo GetRaftInfo(Vector3 curCharPos)
		{
			RaftInfo ret = null;
            int listIndex = -1;
            int infoIndex = -1;
            if( FindBlockIndex(curCharPos, out listIndex, out infoIndex) ) {
				// Rafts are indexed by the same reversed row as types; the result is null when no
				// block matches.
				ret = blockList[listIndex].rafts[infoIndex];
			}
			return ret;
		}

        /// <summary>
        /// 강으로부터 현재 위치의 거리를 공백 포함 계산한다.
        /// </summary>
		public float GetDistanceFromRiver(Vector3 curCharPos)
		{
			// This value is returned unchanged when no loaded block has a RIVER row.
			float minVal = 99999.0f;
			for(int i = 0; i < blockList.Count; i++ ) {
				for(int j = 0; j < blockList[i].blockInfo.types.Length; j++ ) {
					if( blockList[i].blockInfo.types[j] == BlockInfo.BlockType.RIVER ) {
						// Rows count from the block's far end, as in FindBlockIndex: row j lies at
						// the block's z plus 39 * (Length - 1 - j).
						if( Mathf.Abs(curCharPos.z - (blockList[i].blockInfo.transform.position.z + MapEngine.Instance.BlockSizeZ * (blockList[i].blockInfo.types.Length - 1 - j))) < minVal ) {
							minVal = Mathf.Abs(curCharPos.z - (blockList[i].blockInfo.transform.position.z + MapEngine.Instance.BlockSizeZ * (blockList[i].blockInfo.types.Length - 1 - j))); 
						}
					}
				}
			}
		
			return minVal;
		}

		public void AddTimeOutNPC(int count = 1)
		{
			Vector3 curCPos = Singleton<GameMain>.Instance.CurrentCharacter.transform.position;
			// The character position is snapped before stepping one row back on z.
			curCPos = CharBase.GetGenericPositionZ(curCPos);

			for(int i = 0; i < count; i ++) {
				// Here x is ±3 raw units, not multiplied by 39. GetEmptyBlockPositons then spreads
				// columns 39 apart around it, so the probes for the +3 centre run from x = -114 to
				// 120.
				Vector3 offsetPos = new Vector3(0f, 0f, (curCPos.z-BlockSizeZ));
				if( UnityEngine.Random.value > .5f )
					offsetPos.x = -(MAX_BLOCK_WIDTH / 2);
				else
					offsetPos.x = MAX_BLOCK_WIDTH / 2;
				List<Vector3> posList = GetEmptyBlockPositons(offsetPos);
				if(posList == null || posList.Count < 1 ) {
					// With no free column, this ends the whole loop, so fewer than count NPCs may
					// spawn.
					return;
				}
				Vector3 pos = posList[ UnityEngine.Random.Range(0, posList.Count) ];

				// 타임아웃 이펙트
				effectTimeOut.transform.position = pos;
				Singleton<Effect>.Instance.ShowEffect(effectTimeOut);
				// NPC
				GameObject gang = ObstacleFactory.CreateObstacle(ObstacleType.OBSTACLE_TYPE.GANG);
				// The placement is added to whatever position the created obstacle already has.
				gang.transform.position += pos;
				AddDynamicNPC(gang);
				
				// 튜토리얼의 미션완료
				Singleton<GameMain>.Instance.gangGened = true;
				Singleton<GameMain>.Instance.ShowCutSceneRunAway();
			}
		}

		/// <summary>
		/// Probes 7 columns, skipping the middle one (i == 3). Each probe casts downward from y =
		/// 1.5 * 39 = 58.5 for 39 units, so it only detects colliders above y = 19.5. Each clear
		/// column is returned at y = 0.
		/// </summary>
		protected List<Vector3> GetEmptyBlockPositons(Vector3 blockCenterPos)
		{
			List<Vector3> posList = new List<Vector3>(8);
			for(int i = 0; i < MAX_BLOCK_WIDTH+1; i++ ) {
				if( i == (MAX_BLOCK_WIDTH / 2) )
					continue;
				Vector3 rayPos = new Vector3(blockCenterPos.x-((MAX_BLOCK_WIDTH / 2) * MapEngine.Instance.BlockSizeX)+(i*MapEngine.Instance.BlockSizeX), 1.5f*MapEngine.Instance.BlockSizeZ, blockCenterPos.z);
				Vector3 rayDir = (Util.GetYZero(rayPos) - rayPos).normalized;
				if( !Physics.Raycast(rayPos, rayDir, 1f*MapEngine.Instance.BlockSizeZ )) {
					posList.Add( Util.GetYZero(rayPos));
				}
			}
			return posList;
		}

		public void AddDynamicNPC(GameObject npc)
		{
			// The Contains check keeps each NPC in the list once.
			if(!dynamicNPCs.Contains(npc) )
				dynamicNPCs.Add(npc);
		}
		
		public void RemoveDynamicNPC(GameObject npc)
		{
			if(dynamicNPCs.Contains(npc) )
				dynamicNPCs.Remove(npc);
		}
		
		public void DestroyAllDynamicNPC()
		{
			for(int i = 0; i < dynamicNPCs.Count; i ++ ) {
				if(dynamicNPCs[i] != null) {
					// Destroy takes effect at the end of the frame, so the slots are nulled and
					// the list cleared right away.
					UnityEngine.Object.Destroy(dynamicNPCs[i]);
					dynamicNPCs[i] = null;
				}
			}
			dynamicNPCs.Clear();
		}
		
		public void DestroyDynamicNPCByDistance(float dist)
		{
			Vector3 curCharPosition = Singleton<GameMain>.Instance.CurrentCharacter.transform.position;
			for(int i = 0; i < dynamicNPCs.Count; i ++) {
				if( Vector3.Distance(curCharPosition, dynamicNPCs[i].transform.position) <= dist ) {
					if(dynamicNPCs[i] != null ) {
						UnityEngine.Object.Destroy( dynamicNPCs[i]);
					}
					// Stepping i back after RemoveAt keeps the element that slid into slot i from
					// being skipped.
					dynamicNPCs.RemoveAt(i);
					i --;
				}
			}
		}

		private void UpdateTimeOutNPC()
		{
			// Runs at most once per 0.1 s, even though Update calls it every frame.
			if( timeOutNPCUpdateTime > Time.time )
				return;

			timeOutNPCUpdateTime = Time.time + 0.1f;
			
			CharBase curCharBase = Singleton<GameMain>.Instance.CurrentCharBase;
			// While the character is dead the music is left as it is.
			if( curCharBase.IsDeath() )
				return;

			bool isClose = false;
			for(int i = 0; i < dynamicNPCs.Count; i ++) {
				if( dynamicNPCs[i].tag == TagManager.GetTagStr(TagManager.Tag.Homeless) ) {
					float dist = Vector3.Distance(curCharBase.transform.position, dynamicNPCs[i].transform.position);
					// Any Homeless-tagged NPC within 300 units switches to the overlapped gang
					// music; otherwise the music is restored.
					if( dist < 300 ) {
						isClose = true;
						break;
					}
				}
			}
			if( isClose ) {
				Singleton<GameMain>.Instance.bgm.OverlapGangBGM();
			} else {
				Singleton<GameMain>.Instance.bgm.RestoreGangBGM();
			}

		}

		/// <summary>
		/// Applies the same 300-unit Homeless test to any transform.
		/// </summary>
		public bool IsNearFromGang(Transform me)
		{
			bool ret = false;
			for(int i = 0; i < dynamicNPCs.Count; i ++) {
				if( dynamicNPCs[i].tag == TagManager.GetTagStr(TagManager.Tag.Homeless) ) {
					float dist = Vector3.Distance(me.position, dynamicNPCs[i].transform.position);
					if( dist < 300 ) {
						ret = true;
						break;
					}
				}
			}
			return ret;
		}

		public void SetLionCry()
		{
			lionCryTime = Time.time;
		}
		
		public bool IsNearFromLion(Transform me)
		{
			// Answers false if the lion never cried or the cry was more than 1 s ago. Within that
			// window, the loop returns true when dynamicNPCs is not empty and me is within 200
			// units of the current character.
			if( lionCryTime < 0.1f || lionCryTime + 1f < Time.time ) {
				return false;
			}
			bool ret = false;
			for(int i = 0; i < dynamicNPCs.Count; i ++) {
				float dist = Vector3.Distance(me.position, Singleton<GameMain>.Instance.CurrentCharacter.transform.position);
				if( dist < 200 ) {
					ret = true;
					break;
				}
			}
			return ret;
		}



		/// <summary>
		/// The caller must set curBlockZ first; the field's initial value serves Start, and
		/// Event_Respawn resets it. The first 10 blocks exclude presets whose names contain any of
		/// the listed strings.
		/// </summary>
		public void InitBlocks()
		{
			seed = 123456789;

			blockList.Clear();
			AddBlocks(INIT_BLOCK_COUNT, new string[]{"road_0", "road_ani_", "River", "Rail"});
			AddBlocks(MAX_REMAIN_BLOCK_COUNT, null);
			initMapEngine = true;
		}
		
		public void ReleaseBlocks()
		{
			for(int i = 0; i < blockList.Count; i++) {
				blockList[i].Release();
			}
			blockList.Clear();
			// Resets the counter that BlockElement.GetCreatedBlockCount reads when naming blocks.
			BlockElement.ResetBlockCount();
		}

		private uint rand(int max) {
			// Uint arithmetic wraps modulo 2^32 in C#'s default unchecked context. The result lies
			// in 0..max-1, and max must be positive or the modulo throws.
			seed = (1103515245 * seed + 12345);
			return seed %(uint)max;
		}
		/// <summary>
		/// Draws candidates until one passes both policy checks against the current last block: the
		/// instance name pair and the last row type against the first row type. Then it
		/// instantiates the candidate and appends it.
		/// </summary>
		protected void AddBlocks(int count, string[] withOutBlockNames = null)
		{
			// count만큼의 블록들을 추가한다.
			List<int> validIndex = new List<int>();
			// With a filter, only preset indices whose names contain none of the strings are drawn
			// from.
			if( withOutBlockNames != null ) {
				for(int i = 0; i < blockPreset.Length; i ++ ) {
					bool found = false;
					foreach(string withOutName in withOutBlockNames ) {
						if(blockPreset[i].name.Contains(withOutName) ) {
							found = true;
							break;
						}
					}
					if( !found ) {
						validIndex.Add(i);
					}
				}
			}
			

			for(int i = 0; i < count; i ++) {
				BlockElement newBlockElement = new BlockElement();
				int randLimitCount = 0;

				while(true) {
					randLimitCount ++;

					if( withOutBlockNames == null ) {
						newBlockElement.prefabID = (int)rand(blockPreset.Length);
					} else {
						uint index = 0;
						index = rand(validIndex.Count);
						newBlockElement.prefabID = validIndex[(int)index];
					}

					// The first block added to an empty list is accepted without any check.
					if( blockList.Count > 0 ) {
						if( BlockGeneratePolicy.CheckBlockName(blockList[blockList.Count-1].instance.name, blockPreset[newBlockElement.prefabID].name) == false ) {
							continue;
						}
						BlockInfo newBlockInfo = blockPreset[newBlockElement.prefabID].GetComponent<BlockInfo>();
						if( newBlockInfo != null ) {
							BlockInfo lastBlockInfo = blockList[blockList.Count-1].blockInfo;
							if( BlockGeneratePolicy.CheckBlockElementName(lastBlockInfo.GetLastBlockType, newBlockInfo.GetFirstBlockType) == false ) {
								continue;
							}
						}
					}

					GameObject newBlock = UnityEngine.Object.Instantiate(blockPreset[ newBlockElement.prefabID ]);
					// The suffixed name is what CheckBlockName compares when choosing the next
					// block.
					newBlock.name = blockPreset[newBlockElement.prefabID].name + "_" + BlockElement.GetCreatedBlockCount();
					newBlock.transform.position = new Vector3(0, 0, curBlockZ);
					newBlock.transform.parent = this.transform;
					/// 현재 인스턴스가 순차적으로 증가해야하므로 각각의 blockElement에 할당.
					newBlockElement.instance = newBlock;
					newBlockElement.blockInfo = newBlock.GetComponent<BlockInfo>();
					// Depth is the block's row count.
					newBlockElement.depth = newBlockElement.blockInfo.types.Length;
					newBlockElement.CreateRealtimeObject();
					break;
				}

				/// 현재의 블록 아이템을 추가한다.
				curBlockZ += newBlockElement.depth * BlockSizeZ;
				blockList.Add(newBlockElement);
			}
		}

		/// <summary>
		/// Pops blocks only from the front and stops at the first block within 1500 units, using
		/// full 3D distance.
		/// </summary>
		protected void RemoveUnusedBlocks()
		{
			Vector3 curCameraPos = Singleton<Talmeria.Up.Camera>.Instance.Main.transform.position;
			while(true) {
				if( blockList.Count > 0 ) {
					BlockElement item = blockList[0];
					float distance = Vector3.Distance(item.instance.transform.position, curCameraPos);
					if( distance > BLOCK_RELEASE_DISTANCE ) {
						item.Release();
						blockList.RemoveAt(0);
					} else {
						break;
					}
				} else {
					break;
				}
			}
		}

		protected void AddExpectNeedBlocks()
		{
			if( blockList.Count < 1 )
				return;

			Vector3 curCameraPos = Singleton<Talmeria.Up.Camera>.Instance.Main.transform.position;
			// This is the last block's origin, not curBlockZ, so the trigger lags behind that
			// block's far end.
			Vector3 curBlockPos = blockList[blockList.Count-1].instance.transform.position;

			float distance = Vector3.Distance(curBlockPos, curCameraPos);
			if( distance < BLOCK_EXPECT_DISTANCE) {
				AddBlocks(ADD_EXPECT_BLOCK_COUNT);
			}
		}

		/// <summary>
		/// Blocks, camera, effect and curBlockZ all move by the same amount, so their relative
		/// layout is unchanged. Dynamic NPCs are not moved here.
		/// </summary>
		protected void RewindPosition(float rewindDistance)
		{
			for(int i = 0; i < blockList.Count; i++) {
				BlockElement item = blockList[i];
				item.RewindPosition(rewindDistance);
			}
            Singleton<Talmeria.Up.Camera>.Instance.Main.transform.position += - Vector3.forward * rewindDistance;
			effectTimeOut.transform.position += - Vector3.forward * rewindDistance;
			curBlockZ -= rewindDistance;
		}

		protected void ReleaseBlockPreset()
		{
			// Only the references are dropped.
			if(blockPreset == null) 
				return;

			for(int i = 0; i < blockPreset.Length; i++) {
				if(blockPreset[i] != null) {
					blockPreset[i] = null;
				}
			}
			blockPreset = null;
		}
		protected void LoadBlockPreset()
		{
			ReleaseBlockPreset();

			string presetResourcePath = string.Empty;
			// Every concept other than FOREST loads the CITY presets.
			switch( Singleton<CharManager>.Instance.CurConcept ) {
			case CharManager.ConceptType.FOREST:
				{ presetResourcePath = "Map/Preset/FOREST"; break; }
			case CharManager.ConceptType.CITY:
			default:
				{ presetResourcePath = "Map/Preset/CITY"; break; }
			}

			UnityEngine.Object[] loadedPreset = Singleton<Resource>.Instance.LoadAll(presetResourcePath);
			blockPreset = new GameObject[loadedPreset.Length];
			loadedConcept = Singleton<CharManager>.Instance.CurConcept;
			for(int i = 0; i < blockPreset.Length; ++i) {
				// The cast throws if the folder holds an asset that is not a GameObject.
				blockPreset[i] = (GameObject)loadedPreset[i];
			}
		}
		#endregion

		#region Event : handle event
		public void Event_RewindPosition(object[] rewindLength)
		{
			// The payload's first element must be a boxed float.
			float rewindDistance = (float)rewindLength[0];
			RewindPosition(rewindDistance);
		}

		/// <summary>
		/// Blocks and NPCs are cleared before curBlockZ is reset. Presets and factory prefabs are
		/// reloaded only when the concept changed, and InitBlocks resets the seed so the map
		/// repeats.
		/// </summary>
		public void Event_Respawn()
		{
			ReleaseBlocks();
			DestroyAllDynamicNPC();
			curBlockZ 	= INIT_BLOCK_Z;
			if( loadedConcept != Singleton<CharManager>.Instance.CurConcept ) {
				LoadBlockPreset();
				LoadMapObjectPrefabs();
			}
			InitBlocks();
		}
		#endregion
	}
}
