/*
 * Runs one grid-moving character, either the player or an NPC, inside Unity's
 * Start/Update/LateUpdate. Each live frame, OnUpdate reads touch input and queues one-block jumps
 * in jumpQueue. MoveUpdate then starts each jump, interpolates it by the jump clip's progress and
 * finishes it, and landing can end in a river or manhole death. Collisions cause vehicle and
 * homeless deaths and handle gold, gift boxes and checkpoints. A stack of pizza boxes above the
 * hand grows with forward progress, sways with a shuffle state machine, and feeds GameMain's
 * score. A death starts a physics or sinking coroutine plus Respawn, which for the player steps
 * through popups before GAME_OVER, and speech bubbles show TableTalk lines on timers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Talmeria.Up;
using Event = Talmeria.Up.Event;
using Touch = Talmeria.Up.Touch;
using Time = UnityEngine.Time;
using Random = UnityEngine.Random;

namespace Talmeria.Pizza
{
	public class CharBase : Up.UpBehaviour
	{
		#region Public : class
		/// <summary>
		/// One queued one-block move: its direction, a target that is either a fixed position or a
		/// followed Transform, and whether MapEngine allowed it.
		/// </summary>
		public class JumpQueueInfo
		{
			public InputState.DRAG_DIRECTION dir;
			private Transform targetTrans;
			private Vector3 targetPos;
			/// <summary>
			/// Set by DoJumpStart from MapEngine.CanGo; when false, DoJumping leaves the character
			/// where it stands until the jump clip ends.
			/// </summary>
			public bool canGo = true; // 갈수있는가

			public JumpQueueInfo()
			{
			}

			public void SetTargetPos( Vector3 pos )
			{
				this.targetPos = pos;
			}

			public void SetTargetTrans( Transform trans )
			{
				this.targetTrans = trans;
			}

			/// <summary>
			/// A non-null Transform takes precedence, so the stored targetPos is returned only
			/// while no Transform is set, and a raft target keeps moving with the raft.
			/// </summary>
			public Vector3 GetTargetPos()
			{
				if( targetTrans == null ) {
					return targetPos;
				}
				return targetTrans.position;
			}

			/// <summary>
			/// Declared with new, so it hides object.ToString rather than overriding it: only calls
			/// made through a JumpQueueInfo-typed reference return this text, while string
			/// concatenation or logging of the object go through object.ToString.
			/// </summary>
			public new string ToString()
			{
				return "dir=" + dir + ", canGo=" + canGo
					+ ", targetTrans=" + targetTrans + ", targetPos=" + targetPos;
			}

		} // JumpQueueInfo
		#endregion


		#region Public : enum
		/// <summary>
		/// Selects the death coroutine in ShowDeathScene; GIVEUP also makes Respawn skip the
		/// screenshot, the collected-character popups and the game-over reward choice.
		/// </summary>
		public enum DeathType
		{
			VEHICLE,
			RIVER,
			HOMELESS,
			MANHOLE,
			GIVEUP,
		}
		#endregion

		#region Protected : const
		/// <summary>
		/// Cross-fade length in seconds that OnJumpReady uses when blending into the jump-ready
		/// clip.
		/// </summary>
		protected const float FADE_TIME = 0.05f;

		protected const int MAX_JUMP_STREAK = 1;
		#endregion

		#region Private : const
		/// <summary>
		/// Event_Respawn adds a box when the cleared stack holds fewer than this many.
		/// </summary>
		private const int PIZZA_MIN = 1; // 기본 피자 숫자
		/// <summary>
		/// Size of the pizzas slot array; AddPizza fills at most PIZZA_MAX - 1 slots, and any
		/// further boxes are only counted in hiddenPizzaCount.
		/// </summary>
		private const int PIZZA_MAX = 50; // 최대 피자 숫자
		/// <summary>
		/// Local z spacing between slots under pizzaDummy, and also the z scale given to each box.
		/// </summary>
		private const float PIZZA_HEIGHT = 2.5f; // 피자 간격
		/// <summary>
		/// Multiplier on the per-slot table weight in every UpdatePizza shuffle step.
		/// </summary>
		private const float SHUFFLE_SPEED = 1.5f;
		/// <summary>
		/// Seconds of accumulated frame time between flips of pizzaVertDir and pizzaHorizDir in
		/// UpdatePizza.
		/// </summary>
		private const float SHUFFLE_TIME = 2.0f;
		#endregion


		#region Public
		/// <summary>
		/// Event_Respawn moves the character here, which is the world origin.
		/// </summary>
		public Vector3 DefaultPosition { get { return Vector3.zero; } }
		/// <summary>
		/// Its charType selects the player's talk lines. The property has a public setter and is
		/// not assigned in this class.
		/// </summary>
		public CharManager.CharGetInfo MyInfo { get; set; }
		/// <summary>
		/// OnUpdate reads pizzaAddInterval on every live frame without a null check, so this must
		/// be assigned before the first update. OnJumpUp also reads jumpTimeWeight for the player.
		/// </summary>
		public CharAbility ability { get; set; }
		#endregion


		#region Public : virtual
		/// <summary>
		/// LoadAnimation looks up these clip names once; subclasses override them to map each state
		/// to their own clips. The standing jump defaults to the same clip as JumpUp.
		/// </summary>
		public virtual string GetIdleName() { return "Idle"; }
		public virtual string GetJumpReadyName() { return "JumpReady"; }
		public virtual string GetJumpUpName() { return "JumpUp"; }
		public virtual string GetWalkingName() { return "Walking"; }
		public virtual string GetRunningName() { return "Running"; }
		public virtual string GetStandingJumpName() { return "JumpUp"; }
		/// <summary>
		/// Degrees per second that RotateUpdate may turn toward curDir.
		/// </summary>
		public virtual float GetRotateSpeed() { return 650f; }
		#endregion


		#region Protected : enum
		/// <summary>
		/// UpdatePizza toggles FORWARD/BACK and LEFT/RIGHT; MAX is not assigned anywhere in this
		/// class.
		/// </summary>
		protected enum PizzaDir {
			LEFT,
			RIGHT,
			FORWARD,
			BACK,
			MAX,
		}
		#endregion


		#region Unity Function
		/// <summary>
		/// The Unity messages only forward to the virtual OnStart, OnUpdate and OnLateUpdate, so
		/// subclasses extend those instead.
		/// </summary>
		void Start()
		{
			OnStart();
		}

		/// <summary>
		/// Per-slot weight for the pizza shuffle, read at index slot * cosIdxWeight. Because
		/// cosIdxWeight = table length / PIZZA_MAX with integer division, the largest index
		/// (PIZZA_MAX - 1) * cosIdxWeight stays below the table length.
		/// </summary>
		private static float[] _cosTable = new float[] { 
			0.0f,
			0.0001233816f,
			0.0004934669f,
			0.001110137f,
			0.001973271f,
			0.003082693f,
			0.004438043f,
			0.006039023f,
			0.007885277f,
			0.009976327f,
			0.01231164f,
			0.01489067f,
			0.01771277f,
			0.02077717f,
			0.02408326f,
			0.02763009f,
			0.03141683f,
			0.03544259f,
			0.03970629f,
			0.04420698f,
			0.04894346f,
			0.05391467f,
			0.05911922f,
			0.06455594f,
			0.07022351f,
			0.07612044f,
			0.08224535f,
			0.0885967f,
			0.09517294f,
			0.1019724f,
			0.1089935f,
			0.1162344f,
			0.1236933f,
			0.1313685f,
			0.139258f,
			0.1473598f,
			0.1556721f,
			0.1641926f,
			0.1729195f,
			0.1818503f,
			0.190983f,
			0.2003153f,
			0.2098449f,
			0.2195696f,
			0.2294868f,
			0.239594f,
			0.249889f,
			0.2603689f,
			0.2710313f,
			0.2818736f,
			0.2928932f,
			0.3040872f,
			0.3154529f,
			0.3269874f,
			0.3386881f,
			0.350552f,
			0.3625759f,
			0.3747573f,
			0.3870929f,
			0.3995798f,
			0.4122147f,
			0.4249947f,
			0.4379166f,
			0.4509771f,
			0.4641731f,
			0.4775014f,
			0.4909585f,
			0.5045413f,
			0.5182463f,
			0.5320702f,
			0.5460095f,
			0.5600608f,
			0.5742207f,
			0.5884856f,
			0.6028521f,
			0.6173166f,
			0.6318755f,
			0.6465251f,
			0.661262f,
			0.6760825f,
			0.6909829f,
			0.7059596f,
			0.7210088f,
			0.7361269f,
			0.7513101f,
			0.7665546f,
			0.7818567f,
			0.7972127f,
			0.8126187f,
			0.8280709f,
			0.8435655f,
			0.8590987f,
			0.8746668f,
			0.8902657f,
			0.9058917f,
			0.9215408f,
			0.9372094f,
			0.9528934f,
			0.9685891f,
			0.9842926f,
		};

		void Update()
		{
			OnUpdate();
		}

		void LateUpdate()
		{
			OnLateUpdate();
		}
		#endregion


		#region Protected : virtual function
		/// <summary>
		/// The loaders run before EnableEvent, so event callbacks find clips, effects and the pizza
		/// stack in place. originScale is captured so that Resurrection can restore it after a
		/// death squash. lastForwardTime starts the idle time-out clock.
		/// </summary>
		protected virtual void OnStart()
		{
			// 에니메이션 불러온다
			LoadAnimation();

			// 사운드 불러온다
			LoadAudio();

			// 이펙트 불러온다
			LoadEffect();

			LoadPizza();

			LoadTalk();

			LoadGold();

			EnableEvent();

			originScale = this.transform.localScale;

			lastForwardTime = Time.time;
		}

		/// <summary>
		/// Coroutines are stopped first so that no death or shadow coroutine touches objects torn
		/// down below. The method then removes the Animation component, unregisters the events and
		/// destroys the stacked boxes.
		/// </summary>
		void OnDestroy()
		{
			this.StopAllCoroutines();

			ReleaseEffect();

			if( aniPlayer != null ) {
				aniPlayer.Stop();
				Destroy( aniPlayer );
				aniPlayer = null;
			}

			if( effectIngred != null ) {
				Destroy( effectIngred );
				effectIngred = null;
			}

			DisableEvent();

			ClearPizza();
		}

		/// <summary>
		/// 에니메이션 불러온다
		/// </summary>
		protected virtual void LoadAnimation()
		{
			// Falls back to a child Animation when the root has none. Every later animation call
			// assumes one was found, and each GetClip must match a clip named by the Get*Name
			// methods.
			aniPlayer = this.GetComponent<Animation>();
			if( aniPlayer == null ) {
				aniPlayer = this.GetComponentInChildren<Animation>();
			}
			aniIdle = aniPlayer.GetClip( this.GetIdleName() );
			aniJumpReady = aniPlayer.GetClip( this.GetJumpReadyName() );
			aniJumpUp = aniPlayer.GetClip( this.GetJumpUpName() );
			aniWalking = aniPlayer.GetClip( this.GetWalkingName() );
			aniRunning = aniPlayer.GetClip( this.GetRunningName() );
			aniStandingJump = aniPlayer.GetClip( this.GetStandingJumpName() );
		}

		/// <summary>
		/// 사운드를 불러온다
		/// </summary>
		protected virtual void LoadAudio()
		{
			// PlayWalkSound plays clipJumpNpc for the player and clipJump for NPCs.
			clipJump = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/jump_01" );
			clipWalk = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/walk" );
			clipJumpNpc = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/jump_04" );
			clipDie = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/die" );
			clipDiving = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/pongdang" );
			clipGold = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/coin" );
			clipGiftBox = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/giftbox" );
			clipCheckPoint = Singleton< Resource >.Instance.Load< AudioClip >( "SFX/checkpoint" );
		}

		/// <summary>
		/// 이펙트를 불러온다
		/// </summary>
		protected virtual void LoadEffect()
		{
			// Every character gets a diving effect, parented so that it follows the character and
			// hidden until DeathDiving shows it. The crash, ingredient and item effects are
			// created only for the player.
			this.effectDiving = Singleton< Resource >.Instance.LoadInstance< GameObject >( "Effect/DivingFX" );
			this.effectDiving.transform.parent = this.transform;
			Singleton< Effect >.Instance.HideEffect( this.effectDiving );

			if( this.IsPlayer() ) {
				this.effectCarCrash = Singleton< Resource >.Instance.LoadInstance< GameObject >( "Effect/carcrash" );
				this.effectCarCrash.transform.parent = this.transform;

				this.effectNpcCrash = Singleton< Resource >.Instance.LoadInstance< GameObject >( "Effect/NpcCrash_FX" );
				this.effectNpcCrash.transform.parent = this.transform;

				// The ingredient and item effects are not parented: PizzaCrashEffect and the
				// pickups set their world position. ReleaseEffect destroys them explicitly, since
				// destroying this object does not take unparented objects with it.
				this.effectIngred = Singleton< Resource >.Instance.LoadInstance< GameObject >( "Effect/PizzaCrash_Ingredients" );

				this.effectItem = Singleton< Resource >.Instance.LoadInstance< GameObject >( "Effect/giftbox_GetFX" );
			}
		}

		/// <summary>
		/// 이펙트를 릴리즈 한다
		/// </summary>
		protected virtual void ReleaseEffect()
		{
			if( effectIngred != null ) {
				Destroy( effectIngred );
				effectIngred = null;
			}

			if( effectItem != null ) {
				Destroy( effectItem );
				effectItem = null;
			}
		}

		/// <summary>
		/// 이벤트를 등록한다
		/// </summary>
		protected virtual void EnableEvent()
		{
			// Pairs with DisableEvent, which OnDestroy calls. REWIND_POSITION delivers an object[]
			// argument, while RESPAWN and GAME_START call their handlers without arguments.
			Singleton< Event >.Instance.RegisterObserver( GameMain.EventList.REWIND_POSITION, new Event.EventCallback( Event_RewindPosition ) );
			Singleton< Event >.Instance.RegisterObserver( GameMain.EventList.RESPAWN, new System.Action( Event_Respawn ) );
			Singleton< Event >.Instance.RegisterObserver( GameMain.EventList.GAME_START, new System.Action( Event_GameStart ) );
		}

		/// <summary>
		/// 이벤트를 제거한다
		/// </summary>
		protected virtual void DisableEvent()
		{
			// Skips removal when no Event instance exists.
			if( !Singleton< Event >.CheckInstance() ) {
				return;
			}

			Singleton< Event >.Instance.RemoveObserver( GameMain.EventList.REWIND_POSITION, new Event.EventCallback( Event_RewindPosition ) );
			Singleton< Event >.Instance.RemoveObserver( GameMain.EventList.RESPAWN, new System.Action( Event_Respawn ) );
			Singleton< Event >.Instance.RemoveObserver( GameMain.EventList.GAME_START, new System.Action( Event_GameStart ) );
		}

		/// <summary>
		/// 사망 상태 체크
		/// </summary>
		protected virtual void OnUpdate()
		{
			// A dead character only checks whether its flying body should be frozen. Input,
			// movement, pizza and talk updates all stop until Resurrection clears isDeath.
			if( this.isDeath == true ) {
				CheckDisablePhysic();
				return;
			}

			// Rotation and the pizza sway run before the start gate, so the character keeps
			// turning and its stack keeps moving while IsWaitForStart holds back input and
			// movement.
			this.RotateUpdate();

			UpdatePizza();

			if( Singleton<GameMain>.Instance.IsWaitForStart ) {
				return;
			}

			// 터치 클릭
			if( !Singleton<UIRoot>.Instance.IsGameTouchBlock &&
				this.touchCoolTime < Time.time &&
				EventSystem.current.currentSelectedGameObject == null ) {
				// Touch is read only when the UI is not blocking game touches, the cooldown has
				// passed and no UI element is selected; UpdateTouchClassic checks the last two
				// conditions again.
				this.UpdateTouchClassic();
			}

			// If the player makes no forward progress for 5 seconds plus the ability adjustment,
			// one time-out NPC is spawned. The timer then restarts 2.5 seconds in the past, so while
			// the player stays idle another NPC follows every 2.5 seconds plus the adjustment.
			if( this.IsPlayer() && lastForwardTime + 5f + Singleton<GameMain>.Instance.CurrentCharBase.ability.timeOutAdjust < Time.time ) {
				Up.Singleton<MapEngine>.Instance.AddTimeOutNPC( 1 );
				// Example with an adjustment of 0: idle from t=0 spawns an NPC just past t=5 and
				// sets the timer to 2.5, so the next spawn comes just past t=7.5.
				lastForwardTime = Time.time - 2.5f;
			}

			// 이동!!!
			this.MoveUpdate();

			// Characters whose ability has a positive pizzaAddInterval gain a box every interval.
			// A pizzaTime of zero means not yet scheduled, so the first pass only schedules. For
			// example, an interval of 3 first seen at t=10 schedules t=13, and the box comes on
			// the first frame after 13.
			if( ability.pizzaAddInterval > 0f ) {
				if( Util.Same( pizzaTime, 0f ) ) {
					pizzaTime = Time.time + ability.pizzaAddInterval;
				}
				else if( pizzaTime < Time.time ) {
					pizzaTime = Time.time + ability.pizzaAddInterval;
					this.AddPizza();
				}
			}

			// Talk updates run after MoveUpdate; LateUpdateTalk then repositions the bubble after
			// all movement in the frame.
			UdpateTalk();

			// Both clocks grow by frame time; DoJumpStart resets accJumpTime to zero at the start
			// of each jump.
			this.accTime += Time.deltaTime;
			this.accJumpTime += Time.deltaTime;
		}

		protected virtual void OnLateUpdate()
		{
			LateUpdateTalk();
		}
		#endregion


		#region Protected Member Variables
		protected AnimationClip aniIdle;
		protected AnimationClip aniJumpReady;
		protected AnimationClip aniJumpUp;
		protected AnimationClip aniWalking;
		protected AnimationClip aniRunning;
		protected AnimationClip aniStandingJump;

		protected AudioClip clipJump;
		protected AudioClip clipWalk;
		protected AudioClip clipJumpNpc;
		protected AudioClip clipDie;
		protected AudioClip clipDiving;
		protected AudioClip clipGold;
		protected AudioClip clipGiftBox;
		protected AudioClip clipCheckPoint;

		/// <summary>
		/// Pending moves, where index 0 becomes the jump in progress once DoJumpStart runs.
		/// OnJumpUp refuses to add when two entries are already queued, so the queue holds at most
		/// two.
		/// </summary>
		protected List< JumpQueueInfo > jumpQueue = new List< JumpQueueInfo >();

		// 이번 게임에서 획득한 캐릭터 목록
		protected List< CharManager.CharType > getInGameChars = new List< CharManager.CharType >();

		protected float accTime; // 누적 타임
		/// <summary>
		/// The direction that the next OnJumpUp moves in and that RotateUpdate faces. It starts as
		/// UP, which RotateUpdate maps to a yaw of 0.
		/// </summary>
		protected InputState.DRAG_DIRECTION curDir = InputState.DRAG_DIRECTION.UP;

		protected bool isDeath; // 사망 했나
		/// <summary>
		/// True while standing on a raft; MoveUpdate then applies the raft's drift every frame,
		/// including during a jump off it, until DoJumpEnd clears it.
		/// </summary>
		protected bool isRiverWood; // 나무위에 올라가 있나
		protected Animation aniPlayer; // 누구의 애니메이션인가
		protected Vector3 originScale; // 원래 스케일. Random Scale에 쓰임.
		/// <summary>
		/// Fetched from MapEngine when landing on a raft; it supplies the per-frame drift in
		/// DoStandOnRaft.
		/// </summary>
		protected RaftInfo raftInfo; // 나무 이동 정보
		/// <summary>
		/// Holds the root of the raft landed on. DoStandOnRaft follows its height and kills the
		/// character once it is null.
		/// </summary>
		protected Transform raftTrans; // 나무 좌표

		/// <summary>
		/// Counts the landings that set a new furthest z; Event_Respawn resets it.
		/// </summary>
		protected int forwardCount = 0;
		/// <summary>
		/// The largest pizza count of a single checkpoint delivery in this run; Respawn reports it
		/// to Achievement once it reaches 25.
		/// </summary>
		protected int deliverOnce = 0;
		// 전진한 제일 먼곳에 좌표를 가지고 있음(뒤로 가면 필요 없는 좌표)
		protected float forwardFarZ = 0;
		/// <summary>
		/// Time of the last forward progress, start, game start or resurrection; OnUpdate measures
		/// the idle time-out from it.
		/// </summary>
		protected float lastForwardTime;
		protected float accJumpTime; // 점프한 누적 시간

		// Effect					 
		protected GameObject effectDiving; // diving 이펙트
		protected GameObject effectCarCrash; // 차에 충돌했을때.
		protected GameObject effectNpcCrash; // NPC 에 충돌했을때.
		protected GameObject effectSmoke;
		protected GameObject effectIngred; // 피자가 왓다갔다 하는 이펙트
		protected GameObject effectItem; // 보물상자가 터지는 이펙트

		// 체크인 시 사용함
		protected BlockInfo.BlockType lastJumpEndBlockType;

		/// <summary>
		/// The entry being jumped, set by DoJumpStart and cleared by DoJumpEnd. IsJumping also
		/// needs the jump clip to be playing, so MoveUpdate calls DoJumpEnd when the clip stops
		/// while this is still set.
		/// </summary>
		protected JumpQueueInfo curJumpQueueInfo;
		/// <summary>
		/// Lerp origin for DoJumping; Event_RewindPosition shifts it together with everything else.
		/// </summary>
		protected Vector3 jumpStartPos = Vector3.zero;
		/// <summary>
		/// Contact normal of the deadly collision; the fly-away coroutines launch the body along
		/// it.
		/// </summary>
		protected Vector3 crashDir = Vector3.zero;
		protected float deathTime;
		#endregion


		#region Public Member Variables
		/// <summary>
		/// Public field: OnUpdate and UpdateTouchClassic ignore touch input until Time.time passes
		/// this value.
		/// </summary>
		public float touchCoolTime = 0f;
		#endregion


		#region Private Member Variables
		// 자동으로 움직일때 시간차
		protected float pizzaTime = 0;
		/// <summary>
		/// Drag direction remembered by the semi-automatic and automatic modes. A fresh press
		/// resets it to NONE, so the first drag after the press sets it.
		/// </summary>
		protected InputState.DRAG_DIRECTION lastDir;
		/// <summary>
		/// Earliest time at which a held touch may queue another jump.
		/// </summary>
		protected float nextAutoClickTime = 0;
		/// <summary>
		/// Repeat delay of the semi-automatic mode; each new press sets it to 0.15 s.
		/// </summary>
		protected float jumpDelayTime = 0.2f;
		/// <summary>
		/// Set when an arrow key goes down and cleared when a held key triggers a jump; a key
		/// release only jumps while it is still set.
		/// </summary>
		private bool keydown = false;
		/// <summary>
		/// Cache for IsPlayer, so the tag comparison runs once per character.
		/// </summary>
		private bool checkPlayer;
        private bool isPlayer;
        #endregion


        #region Protected Function virtual
        /// <summary>
        /// 터치 컨트롤
        /// </summary>
        protected virtual void UpdateTouchClassic()
		{
			// Repeats the caller's cooldown and UI-selection checks. A press plays the ready pose
			// and a plain release jumps UP. A drag only turns the character, and releasing a drag
			// or a long press turns it and then jumps in the drag direction.
			if( this.touchCoolTime > Time.time ||
				EventSystem.current.currentSelectedGameObject != null ) {
				return;
			}

			InputState ta = Singleton< Touch >.Instance.CurrentState;
			// For example, dragging DOWN gives UP, so pulling back sends the character forward.
			InputState.DRAG_DIRECTION reverseDir = this.ReverseDirection( ta.dragDir ); // 드래그 방향은 반대로.

			switch( ta.state ) {
				case InputState.STATE.CLICK_LEFT:
					this.OnJumpReady();
					break;
				case InputState.STATE.RELEASE_LEFT:
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					this.OnJumpUp();
					break;
				case InputState.STATE.DRAG_LEFT:
					this.OnTurn( reverseDir );
					break;
				case InputState.STATE.DRAG_RELEASE_LEFT:
				case InputState.STATE.PUSHED_RELEASE_LEFT:
					this.OnTurn( reverseDir );
					this.OnJumpUp();
					break;
			} // switch
		}

        //디버그 키보드 조종.
		protected bool UpdateKeyboardControl()
		{
			// A fresh press only arms keydown and returns, so nothing moves on that frame. On
			// later frames a held arrow jumps each time the character is not jumping, and a
			// release jumps only if no held-key jump came first. Each arrow maps to the opposite
			// DRAG_DIRECTION, for example LeftArrow turns RIGHT, matching ReverseDirection for
			// touch. Returns true whenever an arrow key was handled.
			if( Input.GetKeyDown( KeyCode.LeftArrow ) ||
				Input.GetKeyDown( KeyCode.RightArrow ) ||
				Input.GetKeyDown( KeyCode.DownArrow ) ||
				Input.GetKeyDown( KeyCode.UpArrow ) ) {
				this.keydown = true;
				return true;
			}

			// 디버그용 변경. 원래는 아래 조건이 있어야 한다
			// 100% 가장 정상적인 방법!
			if( !this.IsJumping() ) {
				if( Input.GetKey( KeyCode.LeftArrow ) ) {
					this.keydown = false;
					this.OnTurn( InputState.DRAG_DIRECTION.RIGHT );
					this.OnJumpUp();
					return true;
				}
				else if( Input.GetKey( KeyCode.RightArrow ) ) {
					this.keydown = false;
					this.OnTurn( InputState.DRAG_DIRECTION.LEFT );
					this.OnJumpUp();
					return true;
				}
				else if( Input.GetKey( KeyCode.UpArrow ) ) {
					this.keydown = false;
					this.OnTurn( InputState.DRAG_DIRECTION.DOWN );
					this.OnJumpUp();
					return true;
				}
				else if( Input.GetKey( KeyCode.DownArrow ) ) {
					this.keydown = false;
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					this.OnJumpUp();
					return true;
				}
			}

			if( Input.GetKeyUp( KeyCode.LeftArrow ) ) {
				if( this.keydown ) {
					this.OnTurn( InputState.DRAG_DIRECTION.RIGHT );
					this.OnJumpUp();
				}
				return true;
			}
			else if( Input.GetKeyUp( KeyCode.RightArrow ) ) {
				if( this.keydown ) {
					this.OnTurn( InputState.DRAG_DIRECTION.LEFT );
					this.OnJumpUp();
				}
				return true;
			}
			else if( Input.GetKeyUp( KeyCode.UpArrow ) ) {
				if( this.keydown ) {
					this.OnTurn( InputState.DRAG_DIRECTION.DOWN );
					this.OnJumpUp();
				}
				return true;
			}
			else if( Input.GetKeyUp( KeyCode.DownArrow ) ) {
				if( this.keydown ) {
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					this.OnJumpUp();
				}
				return true;
			}
			return false;
		} // UpdateKeyboardControl

		/// <summary>
		/// Hold-to-repeat input: a held press or drag queues a jump whenever nextAutoClickTime has
		/// passed. After a press the first jump comes at once, then with gaps of 0.15 s, 0.1 s, 0.1
		/// s and so on. During a drag the turn is applied only while lastDir is still NONE, which
		/// means the first drag direction after the press.
		/// </summary>
		protected virtual void UpdateTouchSemiAutomatic()
		{
			InputState ta = Singleton< Touch >.Instance.CurrentState;
			InputState.DRAG_DIRECTION reverseDir = this.ReverseDirection( ta.dragDir ); // 드래그 방향은 반대로.

			switch( ta.state ) {
				case InputState.STATE.CLICK_LEFT:
					this.OnJumpReady();
					this.lastDir = InputState.DRAG_DIRECTION.NONE;
					jumpDelayTime = 0.15f;
					break;
				case InputState.STATE.RELEASE_LEFT:
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					this.OnJumpUp();
					break;
				case InputState.STATE.PUSHED_LEFT:
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					if( nextAutoClickTime < Time.time ) {
						this.OnJumpUp();
						nextAutoClickTime = Time.time + jumpDelayTime;
						// The delay between repeated jumps while held shrinks by 0.05 s after
						// each jump, down to 0.1 s. A new press resets it to 0.15 s.
						jumpDelayTime = Mathf.Max( ( jumpDelayTime - 0.05f ), 0.1f );

						if( ta.dragDir != InputState.DRAG_DIRECTION.NONE ) {
							lastDir = reverseDir;
						}
					}
					break;
				case InputState.STATE.DRAG_LEFT:
					if( this.lastDir == InputState.DRAG_DIRECTION.NONE ) {
						this.lastDir = reverseDir;
						this.OnTurn( reverseDir );
					}
					if( nextAutoClickTime < Time.time ) {
						this.OnJumpUp();
						nextAutoClickTime = Time.time + jumpDelayTime;
						jumpDelayTime = Mathf.Max( ( jumpDelayTime - 0.05f ), 0.1f );

						if( ta.dragDir != InputState.DRAG_DIRECTION.NONE ) {
							lastDir = reverseDir;
						}
					}
					break;
				case InputState.STATE.DRAG_RELEASE_LEFT:
					// Dropping index 1 leaves only the entry at index 0, which cancels the extra
					// hop queued during the drag.
					if( jumpQueue.Count > 1 ) {
						jumpQueue.RemoveAt( 1 );
					}
					break;
			} // switch
		}

		/// <summary>
		/// Works like the semi-automatic mode, but with a fixed 0.1 s repeat and a drag that turns
		/// every frame to the current reversed direction. DRAG_RELEASE_LEFT and PUSHED_RELEASE_LEFT
		/// queue nothing here.
		/// </summary>
		protected virtual void UpdateTouchAutomatic()
		{
			InputState ta = Singleton< Touch >.Instance.CurrentState;
			InputState.DRAG_DIRECTION reverseDir = this.ReverseDirection( ta.dragDir ); // 드래그 방향은 반대로.

			float delayTime = 0.1f;

			switch( ta.state ) {
				case InputState.STATE.CLICK_LEFT:
					this.OnJumpReady();
					this.lastDir = InputState.DRAG_DIRECTION.NONE;
					break;
				case InputState.STATE.RELEASE_LEFT:
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					this.OnJumpUp();
					break;
				case InputState.STATE.PUSHED_LEFT:
					this.OnTurn( InputState.DRAG_DIRECTION.UP );
					if( nextAutoClickTime < Time.time ) {
						this.OnJumpUp();
						nextAutoClickTime = Time.time + delayTime;
						if( ta.dragDir != InputState.DRAG_DIRECTION.NONE ) {
							lastDir = reverseDir;
						}
					}
					break;
				case InputState.STATE.DRAG_LEFT:
					this.OnTurn( reverseDir );
					if( nextAutoClickTime < Time.time ) {
						this.OnJumpUp();
						nextAutoClickTime = Time.time + delayTime;
						if( ta.dragDir != InputState.DRAG_DIRECTION.NONE ) {
							lastDir = reverseDir;
						}
					}
					break;
			} // switch
		}
		#endregion

		#region Virtual Functions
		/// <summary>
		/// 드래그방향을 반대로.(우리가 보는 방향으로 변경해줌)
		/// </summary>
		/// <returns>The direction.</returns>
		/// <param name="dir">Dir.</param>
		protected InputState.DRAG_DIRECTION ReverseDirection( InputState.DRAG_DIRECTION dir )
		{
			// Swaps each direction with its opposite; any other value, such as NONE, is returned
			// unchanged.
			switch( dir ) {
				case InputState.DRAG_DIRECTION.DOWN:
					return InputState.DRAG_DIRECTION.UP;
				case InputState.DRAG_DIRECTION.UP:
					return InputState.DRAG_DIRECTION.DOWN;
				case InputState.DRAG_DIRECTION.LEFT:
					return InputState.DRAG_DIRECTION.RIGHT;
				case InputState.DRAG_DIRECTION.RIGHT:
					return InputState.DRAG_DIRECTION.LEFT;
			}
			return dir;
		}

		/// <summary>
		///  Ready Jump Animation 실행.
		/// </summary>
		protected virtual void OnJumpReady()
		{
            //현재 점프중이라면 취소
            if ( aniPlayer.IsPlaying( aniJumpUp.name ) ) {
				return;
			}

			// The ready pose plays at double speed and is skipped while the jump clip plays, so a
			// press in mid-jump does not interrupt the hop.
			this.aniPlayer.CrossFade( this.aniJumpReady.name, FADE_TIME );
			this.aniPlayer[ aniJumpReady.name ].speed = 2.0f;
		}

        /// <summary>
        /// 점프를 jumpQueue에 넣는다
        /// </summary>
		protected virtual void OnJumpUp()
		{
			// With two jumps already pending, further input is dropped.
			if( jumpQueue.Count > 1 ) {
				return;
			}

			// A new jump chains from the last queued target rather than the current position. For
			// example, at z=0 with BlockSizeZ 10 and one UP already queued to z=10, a second UP
			// targets z=20.
			Vector3 targetPos = this.transform.position;

			if( jumpQueue.Count > 0 ) {
				targetPos = jumpQueue[ jumpQueue.Count - 1 ].GetTargetPos();
			}

			// 방향에 따라 위치를 이동 시킨다
			switch( curDir ) {
				case InputState.DRAG_DIRECTION.UP:
					targetPos.z += Singleton< MapEngine >.Instance.BlockSizeZ;
					break;
				case InputState.DRAG_DIRECTION.RIGHT:
					targetPos.x += Singleton< MapEngine >.Instance.BlockSizeX;
					targetPos.y = 0f;
					break;
				case InputState.DRAG_DIRECTION.DOWN:
					targetPos.z -= Singleton< MapEngine >.Instance.BlockSizeZ;
					break;
				case InputState.DRAG_DIRECTION.LEFT:
					targetPos.x -= Singleton< MapEngine >.Instance.BlockSizeX;
					break;
			}

			// 중앙 정렬
			if( !Util.Same( targetPos.y, 0f ) ) {
				targetPos.y = 0f;
			}

			JumpQueueInfo jqi = new JumpQueueInfo();
			jqi.dir = curDir;
			jqi.SetTargetPos( targetPos );

			jumpQueue.Add( jqi );

			// Clip speed sets how long a hop takes, because DoJumping interpolates by the clip's
			// normalizedTime. The player's speed is scaled by Util.ReverseWeight of
			// jumpTimeWeight, while NPCs use 3.5.
			if( IsPlayer() ) {
				aniPlayer[ aniJumpUp.name ].speed = 3.5f * Util.ReverseWeight( ability.jumpTimeWeight );
			}
			else {
				aniPlayer[ aniJumpUp.name ].speed = 3.5f;
			}
		}

		/// <summary>
		/// Only records the direction. RotateUpdate turns toward it over the following frames, and
		/// the next OnJumpUp moves along it.
		/// </summary>
		public virtual void OnTurn( InputState.DRAG_DIRECTION dir )
		{
			this.curDir = dir;
		}

		/// <summary>
		/// Decides player or NPC by the Character tag on the first call and caches the answer, so a
		/// later tag change is not seen.
		/// </summary>
		public bool IsPlayer()
		{
            if( checkPlayer ) {
                return isPlayer;
            }
            {
				if( gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Character ) ){
                    isPlayer = true;
                }
                else {
					isPlayer = false;
                }

				checkPlayer = true;
			}

			return isPlayer;

		}

		/// <summary>
		/// True within ten blocks (BlockSizeZ * 10) of GameMain's current character. It gates the
		/// jump and death sounds, but not the pickup and checkpoint sounds.
		/// </summary>
		public bool IsSoundValidDistance()
		{
			if( Vector3.Distance( this.transform.position, Singleton< GameMain >.Instance.CurrentCharacter.transform.position )
				< Singleton< MapEngine >.Instance.BlockSizeZ * 10f ) {
				return true;
			}
			return false;
		}
        
		/// <summary>
		/// 보행자 타입인가.
		/// </summary>
		public virtual bool IsWalkerType()
		{
			// A subclass that returns true gets the larger force multiplier of 2 in the fly-away
			// death coroutines.
			return false;
		}

		/// <summary>
		/// 사망 했는가
		/// </summary>
		public bool IsDeath()
		{
			return this.isDeath;
		}

		/// <summary>
		/// 강아래에 나무가 있는지 체크한다
		/// 강물인지 맨홀인지 구분을 짓는다
		/// </summary>
		/// <param name="pos">도착지</param>
		/// <param name="check">체크할 구분값</param>
		protected Transform CheckRiverUnder( Vector3 pos, TagManager.Tag checkTag = TagManager.Tag.RiverWood )
		{
			// Casts one ray from pos shifted 0.15 block against the character's right axis and, if
			// that finds nothing, one from 0.15 block along it. It returns the first hit whose tag
			// is checkTag, or null. The rays point from pos toward y = -0.5 * BlockSizeZ and are
			// 0.5 * BlockSizeZ long. Every call also clears isRiverWood.
			float zSize = Singleton< MapEngine >.Instance.BlockSizeZ;
			Vector3 dir = ( ( new Vector3( pos.x, 0.5f * -zSize, pos.z ) - pos ) ).normalized;
			Transform target = null;
			this.isRiverWood = false;

			pos -= this.transform.right * ( zSize * 0.15f );
			var hits = Physics.RaycastAll( pos, dir, 0.5f * zSize );
			if( hits != null || hits.Length > 0 ) {
				for( int i = 0; i < hits.Length; i++ ) {
					if( hits[ i ].transform.tag == TagManager.GetTagStr( checkTag ) ) {
						target = hits[ i ].transform;
						break;
					}
				}
			}

			if( !target ) {
				pos += this.transform.right * ( zSize * 0.3f );
				hits = Physics.RaycastAll( pos, dir, 0.5f * zSize );
				if( hits != null || hits.Length > 0 ) {
					for( int i = 0; i < hits.Length; i++ ) {
						if( hits[ i ].transform.tag == TagManager.GetTagStr( checkTag ) ) {
							target = hits[ i ].transform;
							break;
						}
					}
				}
			}

			return target;
		}

		/// <summary>
		/// 점프 첫 시작시의 처리
		/// </summary>
		protected virtual void DoJumpStart()
		{
			// Before a player leaves a block, its position becomes the continue point if GameMain
			// accepts the block type of the last landing.
			if( IsPlayer() && GameMain.CheckContinueAvailBlock( this.lastJumpEndBlockType ) ) {
				Singleton< GameMain >.Instance.SetLastContinuePos( this.transform );
			}

			// 점프 시작
			this.aniPlayer.Stop();
			// Stopping first restarts the jump clip from zero, which matters because DoJumping
			// uses its normalizedTime as the lerp fraction.
			this.aniPlayer.Play( this.aniJumpUp.name );

			// 지형지물들에 부딛히는지 체크한다
			jumpQueue[ 0 ].canGo = Singleton< MapEngine >.Instance.CanGo( this.transform.position,
				jumpQueue[ 0 ].GetTargetPos(),
				Singleton< MapEngine >.Instance.BlockSizeZ * 0.5f );

			// A jump that starts on a raft beyond MaxValidBlockX on either side is refused.
			if( isRiverWood ) {
				if( Mathf.Abs( this.transform.position.x ) > Singleton< MapEngine >.Instance.MaxValidBlockX ) {
					jumpQueue[ 0 ].canGo = false; // Death
				}
			}

			this.PlayWalkSound();

			// Keeps a reference to entry 0, which DoJumpEnd removes from the queue when the hop
			// finishes.
			this.curJumpQueueInfo = jumpQueue[ 0 ];
			this.jumpStartPos = this.transform.position;

			// On a river target, the hop follows a raft under the target if CheckRiverUnder finds
			// one, and queued targets are snapped on z only. Elsewhere they snap on both x and z
			// to multiples of the block size.
			if( jumpQueue[ 0 ].canGo ) {
				BlockInfo.BlockType blockType = Singleton< MapEngine >.Instance.GetBlockType( jumpQueue[ 0 ].GetTargetPos() );
				switch( blockType ) {
					case BlockInfo.BlockType.RIVER:
						Transform targetTrans = CheckRiverUnder( jumpQueue[ 0 ].GetTargetPos() );
						if( targetTrans != null ) {
							jumpQueue[ 0 ].SetTargetTrans( targetTrans );
						}
						for( int i = 0; i < jumpQueue.Count; i++ ) {
							jumpQueue[ i ].SetTargetPos( GetGenericPositionZ( jumpQueue[ i ].GetTargetPos() ) );
						}
						break;
					default:
						for( int i = 0; i < jumpQueue.Count; i++ ) {
							jumpQueue[ i ].SetTargetPos( GetGenericPositionX( jumpQueue[ i ].GetTargetPos() ) );
							jumpQueue[ i ].SetTargetPos( GetGenericPositionZ( jumpQueue[ i ].GetTargetPos() ) );
						}
						break;
				} // switch
			}
			else {
				this.AdjustCantGoJumpQueue(); // 갈수 없는 위치 처리
			}

			// Restarts the jump clock for this hop.
			accJumpTime = 0;
		}

		/// <summary>
		/// Plays clipJumpNpc at 0.5 for the player and clipJump at 0.4 for NPCs, and nothing beyond
		/// ten blocks from the current character.
		/// </summary>
		protected virtual void PlayWalkSound()
		{
			if( !this.IsSoundValidDistance() ) {
				return;
			}
			if( IsPlayer() ) {
				Singleton< Sound >.Instance.PlayOnce( clipJumpNpc, 0.5f );
			}
			else {
				Singleton< Sound >.Instance.PlayOnce( clipJump, 0.4f );
			}
		} // PlayWalkSound

		/// <summary>
		/// 갈수 없는 위치 처리
		/// </summary>
		protected virtual void AdjustCantGoJumpQueue()
		{
			// Pulls every queued target back one block against its own direction and re-snaps it.
			// For example, with BlockSizeZ 10, a blocked UP from z=0 to z=10 returns to z=0, so
			// the character stays put, and a second queued UP to z=20 becomes z=10.
			Vector3 targetPos = Vector3.zero;
			for( int i = 0; i < jumpQueue.Count; i++ ) {
				switch( jumpQueue[ i ].dir ) {
					case InputState.DRAG_DIRECTION.UP:
						targetPos = jumpQueue[ i ].GetTargetPos();
						targetPos.z -= Singleton< MapEngine >.Instance.BlockSizeZ;
						jumpQueue[ i ].SetTargetPos( targetPos );
						break;
					case InputState.DRAG_DIRECTION.RIGHT:
						targetPos = jumpQueue[ i ].GetTargetPos();
						targetPos.x -= Singleton< MapEngine >.Instance.BlockSizeX;
						jumpQueue[ i ].SetTargetPos( targetPos );
						break;
					case InputState.DRAG_DIRECTION.DOWN:
						targetPos = jumpQueue[ i ].GetTargetPos();
						targetPos.z += Singleton< MapEngine >.Instance.BlockSizeZ;
						jumpQueue[ i ].SetTargetPos( targetPos );
						break;
					case InputState.DRAG_DIRECTION.LEFT:
						targetPos = jumpQueue[ i ].GetTargetPos();
						targetPos.x += Singleton< MapEngine >.Instance.BlockSizeX;
						jumpQueue[ i ].SetTargetPos( targetPos );
						break;
				}

				jumpQueue[ i ].SetTargetPos( GetGenericPositionX( jumpQueue[ i ].GetTargetPos() ) );
				jumpQueue[ i ].SetTargetPos( GetGenericPositionZ( jumpQueue[ i ].GetTargetPos() ) );
			}
		}

		/// <summary>
		/// 점프 도착시에 체크 하는 부분
		/// </summary>
		protected virtual void DoJumpEnd()
		{
			// The entry is cleared and dequeued before the landing block is checked, so the next
			// MoveUpdate can start the following jump.
			this.curJumpQueueInfo = null;
			jumpQueue.RemoveAt( 0 );
			isRiverWood = false;

			BlockInfo.BlockType blockType = Singleton< MapEngine >.Instance.GetBlockType( this.transform.position );
			// An NPC landing where GetBlockType returns BLOCK_TYPE_MAX is removed from MapEngine's
			// dynamic NPCs and its root object is destroyed. The rest of this method still runs in
			// this frame.
			if( blockType == BlockInfo.BlockType.BLOCK_TYPE_MAX && !this.IsPlayer() ) {
				Singleton< MapEngine >.Instance.RemoveDynamicNPC( this.gameObject );

				Destroy( this.transform.root.gameObject );
			} // if

			bool riverCheck = ( blockType == BlockInfo.BlockType.RIVER );
			bool roadCheck = ( blockType == BlockInfo.BlockType.WALK_ROAD );

			// A river landing needs a RiverWood-tagged object underneath, or the character dies.
			// On a raft it sends "Shock" with the hit child's name to the raft's root, takes the
			// raft's drift info, and keeps the root transform.
			if( riverCheck ) {
				raftTrans = this.CheckRiverUnder( this.transform.position );

				if( raftTrans == null ) {
					OnDeath( DeathType.RIVER ); // 강으로 사망
				}
				else if( raftTrans != null ) {
					isRiverWood = true;
					raftTrans.root.SendMessage( "Shock", raftTrans.name );
					this.raftInfo = Singleton< MapEngine >.Instance.GetRaftInfo( this.transform.position );

					raftTrans = raftTrans.root;
				}
			}
			else if( roadCheck ) {
				// On a walk road, a Manhole-tagged object under the landing point kills the
				// character; raftTrans holds the probe result.
				raftTrans = this.CheckRiverUnder( this.transform.position, TagManager.Tag.Manhole );
				if( raftTrans != null ) {
					OnDeath( DeathType.MANHOLE ); // 맨홀로 사망
				}
			}


			if( this.IsPlayer() ) {
				Singleton< Event >.Instance.NotifyObservers( GameMain.EventList.JUMP_END );

				// Forward progress needs more than 10 units beyond the furthest z so far. With
				// forwardFarZ 20, landing at z=30 adds nothing, while z=31 counts: the mark moves
				// to 31, the idle timer restarts and a pizza is added.
				if( this.transform.position.z > this.forwardFarZ + 10 ) {
					this.forwardCount++;
					this.forwardFarZ = this.transform.position.z;

					lastForwardTime = Time.time;
					AddPizza();
				}

				// Kept so that the next DoJumpStart can decide whether to record a continue point.
				this.lastJumpEndBlockType = blockType;
			}
		} // DoJumpEnd

		/// <summary>
		/// Does nothing here; a subclass override receives the Pathfinder result.
		/// </summary>
		public virtual void OnPathfindComplete(Pathfinder pf)
		{

		} // OnPathfindComplete

		/// <summary>
		/// 계속 이동!
		/// MoveUpdate
		/// </summary>
		protected virtual void MoveUpdate()
		{
			// Advances the jump state machine one step per frame: it continues the hop while the
			// clip plays, finishes it when the clip has stopped with an entry still current, or
			// else starts the next queued hop. Raft drift is applied after any of these steps.
			if( isDeath ) {
				return;
			}

			if( IsJumping() ) { // 점프 중? 이면 계속 진행
				this.DoJumping();
			}
			else if( this.curJumpQueueInfo != null ) { // 점프 끝난 상황
				this.DoJumpEnd();
			}
			else if( this.jumpQueue.Count > 0 ) { // 뭔가 이동 처리해야할 상황
				DoJumpStart();
			}

			if( isRiverWood && raftInfo != null ) {
				DoStandOnRaft();
			}
		}

		/// <summary>
		/// 점프 중인가
		/// </summary>
		public virtual bool IsJumping()
		{
			// True only from DoJumpStart until the jump clip stops or DoJumpEnd clears the entry.
			if( this.aniPlayer.IsPlaying( this.aniJumpUp.name ) && this.curJumpQueueInfo != null ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves along a straight line from jumpStartPos to the target by the clip's
		/// normalizedTime; once Util.Same finds the target reached, the jump ends in the same
		/// frame. A raft target moves its endpoint every frame, and a blocked entry leaves the
		/// character in place.
		/// </summary>
		public virtual void DoJumping()
		{
			JumpQueueInfo qi = this.curJumpQueueInfo;
			if( qi.canGo ) {
				this.transform.position = Vector3.Lerp( jumpStartPos, qi.GetTargetPos(), this.aniPlayer[ aniJumpUp.name ].normalizedTime );
				if( Util.Same( this.transform.position, qi.GetTargetPos() ) ) {
					this.transform.position = qi.GetTargetPos();
					DoJumpEnd();
				}
			}
		} // DoJumping

		/// <summary>
		/// Adds the raft's per-frame delta and copies the raft's height. Drifting more than
		/// MaxValidBlockX plus one block off centre, or losing the raft transform, is a river
		/// death, and the position is still updated on that frame.
		/// </summary>
		public virtual void DoStandOnRaft()
		{
			Vector3 targetPos = this.transform.position;
			targetPos = this.transform.position + raftInfo.GetDeltaMove();
			if( raftTrans != null ) {
				targetPos.y = raftTrans.position.y;
				if( Mathf.Abs( targetPos.x ) > Singleton< MapEngine >.Instance.MaxValidBlockX + Singleton< MapEngine >.Instance.BlockSizeX ) {
					OnDeath( DeathType.RIVER ); // 강으로 사망
				}
			}
			else {
				OnDeath( CharBase.DeathType.RIVER ); // 강으로 사망
			}

			this.transform.position = targetPos;
		} // DoStandOnRaft

		/// <summary>
		/// Rounds x to the nearest multiple of BlockSizeX, with halfway values rounding up; % keeps
		/// the sign of x. With a size of 10: 13 gives 10, 17 gives 20, -13 gives -10, -17 gives
		/// -20, 15 gives 20 and -15 gives -10.
		/// </summary>
		public static Vector3 GetGenericPositionX( Vector3 pos )
		{
			float xBlockSize = Singleton< MapEngine >.Instance.BlockSizeX;
			float x = pos.x % xBlockSize;
			if( x > 0 ) {
				if( x < xBlockSize * 0.5f ) {
					pos.x -= x;
				}
				else {
					pos.x += xBlockSize - x;
				}
			}
			else if( x < 0 ) {
				if( x < -( xBlockSize * 0.5f ) ) {
					pos.x += -xBlockSize - x;
				}
				else {
					pos.x -= x;
				}
			}
			return pos;
		}

		/// <summary>
		/// Applies the same rounding as GetGenericPositionX to z, using BlockSizeZ.
		/// </summary>
		public static Vector3 GetGenericPositionZ( Vector3 pos )
		{
			float zBlockSize = Singleton< MapEngine >.Instance.BlockSizeZ;
			float z = pos.z % zBlockSize;
			if( z > 0 ) {
				if( z < zBlockSize * 0.5f ) {
					pos.z -= z;
				}
				else {
					pos.z += zBlockSize - z;
				}
			}
			else if( z < 0 ) {
				if( z < -( zBlockSize * 0.5f ) ) {
					pos.z += -zBlockSize - z;
				}
				else {
					pos.z -= z;
				}
			}
			return pos;
		}

		/// <summary>
		/// Turns the yaw the shorter way toward the angle for curDir (UP 0, RIGHT 90, DOWN 180,
		/// LEFT -90), by at most GetRotateSpeed degrees per second. At 650 degrees per second and
		/// 1/60 s per frame, a 180-degree turn takes about 17 frames. The transform is written only
		/// when the yaw changes.
		/// </summary>
		protected virtual void RotateUpdate()
		{
			float eulerY = this.transform.eulerAngles.y;
			float targetEulerY = 0;
			switch( curDir ) {
				case InputState.DRAG_DIRECTION.DOWN: targetEulerY = 180f; break;
				case InputState.DRAG_DIRECTION.LEFT: targetEulerY = -90f; break;
				case InputState.DRAG_DIRECTION.RIGHT: targetEulerY = 90f; break;
			}
			float deltaAngle = Mathf.DeltaAngle( eulerY, targetEulerY );

			if( deltaAngle < 0 ) {
				eulerY -= Mathf.Min( Time.deltaTime * this.GetRotateSpeed(), Mathf.Abs( deltaAngle ) );
			}
			else {
				eulerY += Mathf.Min( Time.deltaTime * this.GetRotateSpeed(), deltaAngle );
			}

			if( !Util.Same( this.transform.eulerAngles.y, eulerY ) ) {
				this.transform.eulerAngles = new Vector3( this.transform.eulerAngles.x, eulerY, this.transform.eulerAngles.z );
			}
		} // RotateUpdate

		/// <summary>
		/// For an NPC the coroutine ends at once. For the player it notifies CHARACTER_DIE and
		/// waits 1.5 s. It then shows a 1 s screenshot and the delivery achievement (both skipped
		/// on give-up), one popup per character collected this run, and a buy offer if the current
		/// character is not owned. A reward or character choice follows, and GAME_OVER comes last.
		/// Each popup wait polls IsShow once per frame.
		/// </summary>
		IEnumerator Respawn( bool isGiveUp = false )
		{
			if( this.IsPlayer() ) {
				Singleton< Event >.Instance.NotifyObservers( GameMain.EventList.CHARACTER_DIE );

				yield return new WaitForSeconds( 1.5f );

				if( !isGiveUp ) {
					Singleton< GameMain >.Instance.mainGUI.SetShowScreenShot( true );

					// The achievement is set only when a single delivery held 25 or more pizzas.
					if( deliverOnce >= 25 ) {
						Singleton< Achievement >.Instance.SetAchievement( Achievement.ACHIEVEMENT.PIZZA_DELIVERY, deliverOnce );
					}

					yield return new WaitForSeconds( 1.0f );

					Singleton< GameMain >.Instance.mainGUI.SetShowScreenShot( false );
				}

				if( !isGiveUp && getInGameChars.Count > 0 ) {
					// 새 캐릭터 획득 팝업 보여준다
					for( int i = 0; i < getInGameChars.Count; i++ ) {
						// Each collected character is marked purchased through CharManager by its
						// lowercased type name, and then its popup is shown.
						Singleton< CharManager >.Instance.OnPurchased( getInGameChars[ i ].ToString().ToLower() );
						Singleton< GameMain >.Instance.mainGUI.ShowGetCharacter( getInGameChars[ i ], 2.5f );
						while( Singleton< GameMain >.Instance.mainGUI.popupGetCharacter.IsShow() ) {
							yield return 0;
						}
					}
					getInGameChars.Clear();
				}

				// 캐릭터를 얻지 못했으면 팝업을 보여준다
				{
					// If the current character is not owned, the buy popup is shown with a flag
					// that is true when expCharCount is zero or less.
					if( !Singleton< CharManager >.Instance.DoesHave( Singleton< CharManager >.Instance.CurChar ) ) {
						Singleton< GameMain >.Instance.mainGUI.ShowBuyCharacter( Singleton< CharManager >.Instance.CurChar, Singleton< FileCharacter >.Instance.expCharCount <= 0 );
						while( Singleton< GameMain >.Instance.mainGUI.popupBuyCharacter.IsShow() ) {
							yield return 0;
						}
					}
				}

				// 게임오버 팝업
				if( !isGiveUp ) {
					// A beginnerProgress of 0 gives a free common random box. A value of 2 is
					// moved to 3 and saved, then three locked characters (common, rare, common)
					// are offered when more than 5 common and more than 2 rare are locked. Any
					// other value offers three locked characters with a 5% chance when
					// expCharCount is zero or less and more than 10 are locked. Every other case
					// shows the reward popup.
					switch( Singleton< FileOption >.Instance.beginnerProgress ) {
						case 0:
							Singleton< GameMain >.Instance.mainGUI.ShowRandomBoxPopup( RandomBoxGUI.RandomBoxMode.FREE_COMMON );
							break;
						case 2:
							Singleton< FileOption >.Instance.beginnerProgress = 3;
							Singleton< GameMain >.Instance.SaveToFile_Option();

							List< CharManager.CharType > lockCharsCommon = Singleton< CharManager >.Instance.FilterLockCharacter( CharManager.CharGetInfo.GetRoute.COMMON );
							List< CharManager.CharType > lockCharsRare = Singleton< CharManager >.Instance.FilterLockCharacter( CharManager.CharGetInfo.GetRoute.RARE );

							if( lockCharsRare.Count > 2 && lockCharsCommon.Count > 5 ) {
								// Each pick is removed after it is drawn, so the two common
								// choices differ.
								int r = Random.Range( 0, lockCharsCommon.Count );
								var c1 = lockCharsCommon[ r ];
								lockCharsCommon.RemoveAt( r );

								r = Random.Range( 0, lockCharsRare.Count );
								var c2 = lockCharsRare[ r ];
								lockCharsRare.RemoveAt( r );

								r = Random.Range( 0, lockCharsCommon.Count );
								var c3 = lockCharsCommon[ r ];
								lockCharsCommon.RemoveAt( r );
								Singleton< GameMain >.Instance.mainGUI.ShowExpCharacter( c1, c2, c3 );
							}
							else {
								Singleton< GameMain >.Instance.mainGUI.ShowRewardPopup();
							}
							break;
						default:
							if( Random.Range( 0, 100 ) < 5 && Singleton< FileCharacter >.Instance.expCharCount <= 0 ) {
								List< CharManager.CharType > lockChars = Singleton< CharManager >.Instance.FilterLockCharacter();

								if( lockChars.Count > 10 ) {
									int r = Random.Range( 0, lockChars.Count );
									var c1 = lockChars[ r ];
									lockChars.RemoveAt( r );

									r = Random.Range( 0, lockChars.Count );
									var c2 = lockChars[ r ];
									lockChars.RemoveAt( r );

									r = Random.Range( 0, lockChars.Count );
									var c3 = lockChars[ r ];
									lockChars.RemoveAt( r );
									Singleton< GameMain >.Instance.mainGUI.ShowExpCharacter( c1, c2, c3 );
								}
								else {
									Singleton< GameMain >.Instance.mainGUI.ShowRewardPopup();
								}
							}
							else {
								Singleton< GameMain >.Instance.mainGUI.ShowRewardPopup();
							}
							break;
					}
				} // if( !isGiveUp )

				Singleton< Event >.Instance.NotifyObservers( GameMain.EventList.GAME_OVER );
			} // if
		} // Respawn

		/// <summary>
		/// A vehicle kills any character and records the contact normal for the launch. The tag
		/// handlers below still run on the same collision, and OnDeath's isDeath check turns any
		/// further death into a no-op.
		/// </summary>
		void OnCollisionEnter( Collision col )
		{
			if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Vehicle ) ) {
				crashDir = col.contacts[ 0 ].normal;
				OnDeath( DeathType.VEHICLE ); // 차량에 사망
			}

			if( this.IsPlayer() ) {
				this.OnCollisionEnterPlayer( col );
			}
			else {
				this.OnCollisionEnterNPC( col );
			}
		}

		/// <summary>
		/// A Homeless kills the player, and touching a Fugitive punches it along the reversed
		/// contact normal. A Juwel adds one gold, saves and plays the item effect at the pickup. A
		/// CharIcon adds a random in-game character to this run's list, and a CheckPoint takes the
		/// stack.
		/// </summary>
		protected virtual void OnCollisionEnterPlayer( Collision col )
		{
			if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Homeless ) ) {
				crashDir = col.contacts[ 0 ].normal;
				OnDeath( DeathType.HOMELESS ); // 홈리스에 사망
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Fugitive ) ) {
				HomelessBase homeless = col.gameObject.GetComponent< HomelessBase >();
				homeless = col.gameObject.GetComponent< HomelessBase >();
				homeless.PunchOfPlayer( -col.contacts[ 0 ].normal );
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Juwel ) ) {
				Singleton< Sound >.Instance.PlayOnce( clipGold, 1f );
				Singleton< Effect >.Instance.ShowEffect( effectItem );
				this.effectItem.transform.position = col.transform.position;
				Singleton< GameMain >.Instance.Gold++;
				Singleton< GameMain >.Instance.SaveToFile();
				ShowGold();
				Destroy( col.gameObject );
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.CharIcon ) ) {
				Singleton< Sound >.Instance.PlayOnce( clipGiftBox, 1f );
				Singleton< Effect >.Instance.ShowEffect( effectItem );
				this.effectItem.transform.position = col.transform.position;

				// 캐릭터를 얻었다
				List< CharManager.CharType > inGameChars = Singleton< CharManager >.Instance.GetInGameChars();
				// Random.Range with int bounds excludes the upper bound, so any index can come up;
				// an empty list throws here.
				var c = inGameChars[ Random.Range( 0, inGameChars.Count ) ];

				if( !getInGameChars.Contains( c ) ) {
					getInGameChars.Add( c );
				}

				Destroy( col.gameObject );
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.CheckPoint ) ) {
				// Only a checkpoint with CheckPointType on its root pays out, but the touched
				// object is destroyed either way.
				CheckPointType cpt = col.transform.root.gameObject.GetComponent< CheckPointType >();
				if( cpt != null ) {
					int pizzaCount = 0;

					int curScore = Singleton< GameMain >.Instance.Score;
					pizzaCount = PizzaGiveToCheckPoint();
					// The score read before the delivery is written back plus 5, so the delivered
					// pizzas stay counted in it. The best single delivery is kept for the
					// achievement check on death.
					Singleton< GameMain >.Instance.Score = curScore + 5;

					if( deliverOnce < pizzaCount ) {
						deliverOnce = pizzaCount;
					}

					Singleton< Sound >.Instance.PlayOnce( clipCheckPoint, 1f );
					// Each delivery also gives one gold, shows the thanks cut scene and broadcasts
					// TAKE_PLAYERS_PIZZA with this character as the argument.
					Singleton< GameMain >.Instance.Gold++;
					this.TalkPizzaDelivery();
					Singleton< GameMain >.Instance.ShowCutSceneThanks();
					Singleton< Event >.Instance.NotifyObservers( GameMain.EventList.TAKE_PLAYERS_PIZZA, new object[] { this } );
				}
				Destroy( col.gameObject );
			}
		}

		/// <summary>
		/// NPC rules use both tags: a Thief or Fugitive touching a Homeless dies, and a Homeless
		/// touching a Thief or Fugitive punches it away.
		/// </summary>
		protected virtual void OnCollisionEnterNPC( Collision col )
		{
			if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Homeless ) &&
				this.gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Thief ) ) {
				crashDir = col.contacts[ 0 ].normal;
				OnDeath( DeathType.HOMELESS ); // 홈리스에 사망
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Homeless ) &&
				this.gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Fugitive ) ) {
				crashDir = col.contacts[ 0 ].normal;
				OnDeath( DeathType.HOMELESS ); // 홈리스에 사망
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Thief ) &&
				this.gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Homeless ) ) {
				HomelessBase homeless = col.gameObject.GetComponent< HomelessBase >();
				homeless = col.gameObject.GetComponent< HomelessBase >();
				homeless.PunchOfPlayer( -col.contacts[ 0 ].normal );
			}
			else if( col.transform.tag == TagManager.GetTagStr( TagManager.Tag.Fugitive ) &&
				this.gameObject.tag == TagManager.GetTagStr( TagManager.Tag.Homeless ) ) {
				HomelessBase homeless = col.gameObject.GetComponent< HomelessBase >();
				homeless = col.gameObject.GetComponent< HomelessBase >();
				homeless.PunchOfPlayer( -col.contacts[ 0 ].normal );
			}
		}
		#endregion

		// 이벤트 정리
		#region event function
		/// <summary>
		/// 이벤트 - 사망후 점진적으로 재 시작
		/// </summary>
		/// <param name="rewindLength">.</param>
		public virtual void Event_RewindPosition( object[] rewindLength )
		{
			// Unity's overloaded == makes this true for a destroyed component, so a callback that
			// reaches a destroyed character returns here.
			if( this == null ) {
				return;
			}
			// rewindLength[0] must be a boxed float. The position, queued targets, jump start and
			// forward mark all shift back on z together, so jumps and the progress test stay
			// consistent: with a length of 100, z=130 becomes 30 and a forwardFarZ of 120 becomes
			// 20.
			float length = ( float ) rewindLength[ 0 ];
			this.transform.position = new Vector3( this.transform.position.x, this.transform.position.y, this.transform.position.z - length );

			Vector3 targetPos = Vector3.zero;
			for( int i = 0; i < jumpQueue.Count; i++ ) {
				targetPos = jumpQueue[ i ].GetTargetPos();
				targetPos.z -= length;
				jumpQueue[ i ].SetTargetPos( targetPos );
			}
			this.jumpStartPos.z -= length;
			this.forwardFarZ -= length;
		} // Event_RewindPosition

		/// <summary>
		/// Resets position and progress, then revives the character and empties its stack. Because
		/// ClearPizza leaves curPizzaIdx at 0, below PIZZA_MIN, one box is added back, which also
		/// adds one to the player's score.
		/// </summary>
		public virtual void Event_Respawn()
		{
			if( this == null ) {
				return;
			}
			transform.position = this.DefaultPosition;
			forwardCount = 0;
			deliverOnce = 0;
			forwardFarZ = 0;
			this.Resurrection();
			this.ClearPizza();
			if( curPizzaIdx < PIZZA_MIN ) {
				AddPizza();
			}
		}
		/// <summary>
		/// Refreezes the body without gravity, hides the crash and diving effects, and stops
		/// coroutines such as Respawn or a death coroutine. It also restores the scale, clears the
		/// jump state and restarts the idle timer.
		/// </summary>
		public void Resurrection()
		{
			this.GetComponent< Rigidbody >().useGravity = false;
			this.GetComponent< Rigidbody >().constraints = RigidbodyConstraints.FreezeAll;
			this.GetComponent< Rigidbody >().velocity = Vector3.zero;
			Singleton< Effect >.Instance.HideEffect( this.effectCarCrash );
			Singleton< Effect >.Instance.HideEffect( this.effectDiving );

			StopAllCoroutines();

			isDeath = false;
			this.transform.localScale = originScale;
			isRiverWood = false;
			this.curJumpQueueInfo = null;
			this.EnableTalk();
			jumpQueue.Clear();
			this.lastForwardTime = Time.time;
			this.aniPlayer.Play( this.aniIdle.name );
		}

		/// <summary>
		/// Rebuilds the stack up to GameMain.lastPizzaCount. isDeath is cleared for the loop
		/// because AddPizza does nothing while dead, and Score and TopScore are saved and restored
		/// so the rebuilt boxes score nothing. With curPizzaIdx 1 and lastPizzaCount 4, three boxes
		/// are added.
		/// </summary>
		public void ResurrectionPizza()
		{
			int lastPizzaCount = Singleton< GameMain >.Instance.lastPizzaCount;
			bool bDeath = isDeath;
			isDeath = false;
			int tempScore = Singleton< GameMain >.Instance.Score;
			int tempTopScore = Singleton< GameMain >.Instance.TopScore;

			// 만들어 본다
			for( int i = this.curPizzaIdx; i < lastPizzaCount; i++ ) {
				this.AddPizza();
			}

			Singleton< GameMain >.Instance.Score = tempScore;
			Singleton< GameMain >.Instance.TopScore = tempTopScore;

			isDeath = bDeath;
		}

		/// <summary>
		/// The idle time-out counts from the start of play.
		/// </summary>
		public virtual void Event_GameStart()
		{
			this.lastForwardTime = Time.time;
		}
		#endregion


		#region OnDeath
		/// <summary>
		/// Runs once per life: further calls return until Resurrection clears isDeath. Any
		/// character's death, NPC or player, sets IsGamePlay false and IsWaitForStart true in
		/// GameMain. It then restores the BGM when an Animation exists, starts the death visuals,
		/// and starts Respawn with give-up set for GIVEUP.
		/// </summary>
		public virtual void OnDeath( DeathType deathType )
		{
			if( isDeath ) {
				return;
			}

			if( this.aniPlayer ) {
				this.aniPlayer.Stop();
                Singleton< GameMain >.Instance.bgm.RestoreGangBGM();
            }

            if ( !IsPlayer() ) {
				DisableTalk();
			}

			Singleton< GameMain >.Instance.IsGamePlay = false;
			isDeath = true;

			deathTime = Time.time;

			Singleton< GameMain >.Instance.IsWaitForStart = true;

			ShowDeathScene( deathType );

			StartCoroutine( Respawn( deathType == DeathType.GIVEUP ) );
		}
		#endregion


		#region OnDeath Function
		/// <summary>
		/// An NPC death gives one gold with a 1-in-100 chance, since Range(0, 100) yields 0 to 99.
		/// The diving particles get a different start colour for a river death than for a manhole
		/// death.
		/// </summary>
		protected void ShowDeathScene( DeathType deathType )
		{
			if( !this.IsPlayer() && UnityEngine.Random.Range( 0, 100 ) == 0 ) {
				Singleton< GameMain >.Instance.Gold += 1;
				Singleton< GameMain >.Instance.SaveToFile();
			}

			switch( deathType ) {
				case DeathType.VEHICLE:
					StartCoroutine( DeathFarAwayCar() );
					break;
				case DeathType.GIVEUP:
					StartCoroutine( DeathGiveUp() );
					break;
				case DeathType.HOMELESS:
					StartCoroutine( DeathFarAwayNPC() );
					break;
				case DeathType.RIVER:
					effectDiving.GetComponent< ParticleSystem >().startColor = Up.Util.ToColor( 96, 130, 255, 255 );
					StartCoroutine( DeathDiving() );
					break;
				case DeathType.MANHOLE:
					effectDiving.GetComponent< ParticleSystem >().startColor = Up.Util.ToColor( 0, 0, 0, 255 );
					StartCoroutine( DeathDiving() );
					break;
			}
		}

		/// <summary>
		/// Freezes the player's dead body once it is more than 220 units off centre in x, more than
		/// 1000 units from the main camera, or below y = -40. NPC bodies are left alone.
		/// </summary>
		protected void CheckDisablePhysic()
		{
			if( !this.IsPlayer() ) {
				return;
			}

			if( Mathf.Abs( this.transform.position.x ) > 220f ||
				Vector3.Distance( Singleton< Up.Camera >.Instance.Main.transform.position, this.transform.position ) > 1000f ||
				this.transform.position.y < -40.0f ) {
				this.gameObject.GetComponent< Rigidbody >().useGravity = false;
				this.gameObject.GetComponent< Rigidbody >().constraints = RigidbodyConstraints.FreezeAll;
			}
		}

		/// <summary>
        /// 피자가 흩날리는 이펙 
        /// </summary>
		IEnumerator DeathBuckle()
		{
			// Lerps the scale toward (x * 1.1, 0.05, z) at nine times the elapsed seconds and
			// leaves the loop once that fraction passes 1, after about 0.11 s; it then releases
			// the camera's fov and look-at.
			ThrowPizza(); // 피자를 던진다
			if( this.IsSoundValidDistance() ) {
				Singleton< Sound >.Instance.PlayOnce( clipDie, 1f );
			}

			Vector3 beginScale = this.transform.localScale;
			Vector3 targetScale = new Vector3( this.transform.localScale.x * 1.1f, 0.05f, this.transform.localScale.z );

			float startTime = Time.time;
			yield return 0;

			float grabTime = Time.time + 0.2f;
			while( true ) {
				this.transform.localScale = Vector3.Lerp( beginScale, targetScale, ( Time.time - startTime ) * 9f );

				// 반찬화면 캡쳐
				if( this.IsPlayer() && grabTime < UnityEngine.Time.time ) {
					TalkDeathByObject();
					GrapScreenShop();

					grabTime = Time.time + 999999f;
				}

				if( ( Time.time - startTime ) * 9f > 1f ) {
					break;
				}

				yield return 0;
			}

			Singleton< Up.Camera >.Instance.SmoothFovOff();
			Singleton< Up.Camera >.Instance.SmoothLookAtOff();
		}

		/// <summary>
        /// 멀리 나가떨어짐 (홈리스에게)
        /// </summary>
		IEnumerator DeathFarAwayNPC()
		{
			// Shows the NPC crash effect, creating it for NPCs, for which LoadEffect does not. The
			// rigidbody is unfrozen and pushed along crashDir plus up with a random force of 4500
			// to 5500, times 1.4 (or 2 for walker types), plus torque of five times that vector.
			ThrowPizza(); // 피자를 던진다

			if( this.IsSoundValidDistance() ) {
				Singleton< Sound >.Instance.PlayOnce( clipDie, 1f );
			}

			if( null == effectNpcCrash ) {
				effectNpcCrash = Singleton< Resource >.Instance.LoadInstance< GameObject >( "Effect/NpcCrash_FX" );
				effectNpcCrash.transform.parent = this.transform;

				Singleton< Effect >.Instance.HideEffect( this.effectNpcCrash );
			}
			this.effectNpcCrash.transform.localPosition = Vector3.zero;
			Singleton< Effect >.Instance.ShowEffect( this.effectNpcCrash );

			this.GetComponent< Rigidbody >().useGravity = true;
			this.GetComponent< Rigidbody >().constraints = RigidbodyConstraints.None;
			this.GetComponent< Rigidbody >().freezeRotation = false;
			float wt = IsWalkerType() ? 2f : 1.4f;
			Vector3 flyDir = ( crashDir + Vector3.up ) * Random.Range( 4500f, 5500f ) * wt;
			this.GetComponent< Rigidbody >().AddForce( flyDir );
			this.GetComponent< Rigidbody >().AddTorque( flyDir * 5f );

			if( this.IsPlayer() ) {
				Singleton< Up.Camera >.Instance.SmoothLookAt( this.transform, 0.08f );
			}

			// 자동차한테 충돌후 이같은 처리.
			{
				// Collider 체크하고, NPC 통과. 차량도 통과 (Layer)
				this.GetComponent< BoxCollider >().enabled = false;
				// The collider stays off for 0.1 s and is then re-enabled.
				yield return new WaitForSeconds( 0.1f );
				this.GetComponent< BoxCollider >().enabled = true;
			}
			yield return new WaitForSeconds( 0.1f );

			// 반찬화면 캡쳐
			if( this.IsPlayer() ) {
				TalkDeathByNPC();
				GrapScreenShop();
			}

			// One second in, the player's camera zooms to fov 35. The loop then waits until the
			// body falls below -0.3 * MaxValidBlockZ before releasing the camera.
			yield return new WaitForSeconds( 0.8f );
			if( this.IsPlayer() ) {
				Singleton< Up.Camera >.Instance.SmoothFov( 35f, 8.0f );
			}
			Singleton< Effect >.Instance.HideEffect( this.effectNpcCrash );

			// 낙하처리
			while( true ) {
				if( transform.position.y < -Singleton< MapEngine >.Instance.MaxValidBlockZ * 0.3f ) {
					Singleton< Up.Camera >.Instance.SmoothFovOff();
					Singleton< Up.Camera >.Instance.SmoothLookAtOff();
					break;
				}
				yield return 0;
			}
		}

		/// <summary>
        /// 멀리 나가떨어짐 (랜덤 Type)
        /// </summary>
		IEnumerator DeathFarAwayCar()
		{
			// Follows the same sequence as DeathFarAwayNPC, but pushes against crashDir with twice
			// the up component, a force of 2700 to 3500 times 1.2 (or 2 for walkers) and torque of
			// three times that vector. The crash effect sits half a block above the character and
			// is shown only for the player.
			ThrowPizza(); // 피자를 던진다

			if( this.IsSoundValidDistance() ) {
				Singleton< Sound >.Instance.PlayOnce( clipDie, 1f );
			}

			if( this.IsPlayer() && this.effectCarCrash ) {
				this.effectCarCrash.transform.localPosition = new Vector3( 0, Singleton< MapEngine >.Instance.BlockSizeZ * 0.5f, 0f );
				Singleton< Effect >.Instance.ShowEffect( this.effectCarCrash );
			}

			this.GetComponent< Rigidbody >().useGravity = true;
			this.GetComponent< Rigidbody >().constraints = RigidbodyConstraints.None;
			this.GetComponent< Rigidbody >().freezeRotation = false;
			float wt = IsWalkerType() ? 2f : 1.2f;
			Vector3 flyDir = ( -crashDir + Vector3.up * 2f ) * Random.Range( 2700f, 3500f ) * wt;
			this.GetComponent< Rigidbody >().AddForce( flyDir );
			this.GetComponent< Rigidbody >().AddTorque( flyDir * 3f );

			if( IsPlayer() ) {
				Singleton< Up.Camera >.Instance.SmoothLookAt( transform, 0.08f );
			}

			// 자동차한테 충돌후 이같은 처리.
			{
				// Collider 체크하고, NPC 통과. 차량도 통과 (Layer)
				this.GetComponent< BoxCollider >().enabled = false;
				yield return new WaitForSeconds( 0.1f );
				this.GetComponent< BoxCollider >().enabled = true;
			}
			yield return new WaitForSeconds( 0.1f );

			// 반찬화면 캡쳐
			if( this.IsPlayer() ) {
				TalkDeathByObject();
				GrapScreenShop();
			}

			yield return new WaitForSeconds( 0.8f );
			if( this.IsPlayer() ) {
				Singleton< Effect >.Instance.HideEffect( this.effectCarCrash );
				Singleton< Up.Camera >.Instance.SmoothFov( 35f, 8.0f );
			}

			// 낙하처리
			while( true ) {
				if( transform.position.y < -Singleton< MapEngine >.Instance.MaxValidBlockZ * 0.3f ) {
					Singleton< Up.Camera >.Instance.SmoothFovOff();
					Singleton< Up.Camera >.Instance.SmoothLookAtOff();
					break;
				}
				yield return 0;
			}
		}

		IEnumerator DeathGiveUp()
		{
			// Uses the same launch as DeathFarAwayCar with whatever crashDir an earlier collision
			// left, which is zero if there was none. It shows a death line but grabs no
			// screenshot.
			ThrowPizza(); // 피자를 던진다

			if( this.IsSoundValidDistance() ) {
				Singleton< Sound >.Instance.PlayOnce( clipDie, 1f );
			}

			if( this.IsPlayer() && this.effectCarCrash ) {
				this.effectCarCrash.transform.localPosition = new Vector3( 0, Singleton< MapEngine >.Instance.BlockSizeZ * 0.5f, 0f );
				Singleton< Effect >.Instance.ShowEffect( this.effectCarCrash );
			}

			this.GetComponent< Rigidbody >().useGravity = true;
			this.GetComponent< Rigidbody >().constraints = RigidbodyConstraints.None;
			this.GetComponent< Rigidbody >().freezeRotation = false;
			float wt = IsWalkerType() ? 2f : 1.2f;
			Vector3 flyDir = ( -crashDir + Vector3.up * 2f ) * Random.Range( 2700f, 3500f ) * wt;
			this.GetComponent< Rigidbody >().AddForce( flyDir );
			this.GetComponent< Rigidbody >().AddTorque( flyDir * 3f );

			if( IsPlayer() ) {
				Singleton< Up.Camera >.Instance.SmoothLookAt( transform, 0.08f );
			}

			// 자동차한테 충돌후 이같은 처리.
			{
				// Collider 체크하고, NPC 통과. 차량도 통과 (Layer)
				this.GetComponent< BoxCollider >().enabled = false;
				yield return new WaitForSeconds( 0.1f );
				this.GetComponent< BoxCollider >().enabled = true;
			}
			yield return new WaitForSeconds( 0.1f );

			// 반찬화면 캡쳐
			if( this.IsPlayer() ) {
				TalkDeathByObject();
			}

			yield return new WaitForSeconds( 0.8f );
			if( this.IsPlayer() ) {
				Singleton< Effect >.Instance.HideEffect( this.effectCarCrash );
				Singleton< Up.Camera >.Instance.SmoothFov( 35f, 8.0f );
			}

			// 낙하처리
			while( true ) {
				if( transform.position.y < -Singleton< MapEngine >.Instance.MaxValidBlockZ * 0.3f ) {
					Singleton< Up.Camera >.Instance.SmoothFovOff();
					Singleton< Up.Camera >.Instance.SmoothLookAtOff();
					break;
				}
				yield return 0;
			}
		}

		/// <summary>
        /// 풍덩해서 사망.
        /// </summary>
		IEnumerator DeathDiving()
		{
			// Sinks the character at three blocks per second, while the player's camera looks at
			// the entry point and narrows its fov. 0.1 s in, a death line and a screenshot are
			// taken once. With BlockSizeZ 10, a sink from y = 0 at 30 units per second ends past
			// -13 after about 0.43 s.
			if( this.IsPlayer() ) {
				Singleton< Up.Camera >.Instance.SmoothLookAt( this.transform.position, 0.5f );
				Singleton< Up.Camera >.Instance.SmoothFov( 28f, 15f );
			}

			ThrowPizza(); // 피자를 던진다
			if( this.IsSoundValidDistance() ) {
				Singleton< Sound >.Instance.PlayOnce( clipDiving, 1f );
			}

			float speed = 3f * Singleton< MapEngine >.Instance.BlockSizeZ;
			this.effectDiving.transform.localPosition = Vector3.zero;
			Singleton< Effect >.Instance.ShowEffect( this.effectDiving );

			yield return 0;

			float captureTime = Time.time + 0.1f;

			do {
				Vector3 pos = transform.position;
				pos.y -= Time.deltaTime * speed;
				transform.position = pos;

				// 반찬화면 캡쳐
				if( IsPlayer() && Time.time > captureTime ) {
					TalkDeathByObject();

					captureTime = Time.time + 999999f;
					GrapScreenShop();
				}

				if( pos.y <- ( Singleton< MapEngine >.Instance.BlockSizeZ * 1.3f ) ) {
					break;
				}
				yield return 0;
			} while( true );
		} // DeathDiving
		#endregion

		/// <summary>
		/// Grabs a square 400 * UI scale pixels wide around the screen point one block above the
		/// character, offset by 0.6 of its width down and left and clamped to the screen. At scale
		/// 1 with the point at (300, 500), the rect starts at (60, 260).
		/// </summary>
		protected void GrapScreenShop()
		{
			float width = 400f * Singleton< UIRoot >.Instance.Scale;
			Vector3 pos = Singleton< Up.Camera >.Instance.Main.WorldToScreenPoint( this.transform.position + Vector3.up * Singleton< MapEngine >.Instance.BlockSizeZ );
			pos.x = Mathf.Max( 0, pos.x - width * 0.6f );
			pos.y = Mathf.Max( 0, pos.y - width * 0.6f );
			if( ( pos.x + width ) > Screen.width ) {
				pos.x = Screen.width - width;
			}
			if( ( pos.y + width ) > Screen.height ) {
				pos.y = Screen.height - width;
			}
			Singleton< Up.Camera >.Instance.GrabScreen.GrabScreenShot( new Rect( pos.x, pos.y, width, width ) );
		}


		#region UI Gold GUI
		protected GameObject[] goldObj;
		protected int curGoldIdx;

		protected Vector3 GoldDefaultPosition { get { return new Vector3( 0, 48f, 0f ); } }

		protected void LoadGold()
		{
		}

		private void ShowGold()
		{
		}

		private void ShowGoldDelay( float delay )
		{
		}

		private IEnumerator _ShowGoldDelay( float delay )
		{
			yield return new WaitForSeconds( delay );
			ShowGold();
		}
		#endregion


		#region Pizza Functions
		protected Transform pizzaDummy;
		protected Transform handTransform;
		protected GameObject pizzaBox;

		/// <summary>
		/// Requires children named Dummy and Hand_Right_jnt. It builds the slots and starts with
		/// one box, and accPizzaTime of 1 puts the first direction flip one second away.
		/// </summary>
		public virtual void LoadPizza()
		{
			pizzaDummy = Util.FindChild( this.transform, "Dummy" );
			handTransform = Util.FindChild( this.transform, "Hand_Right_jnt" );

			this.pizzaBox = Singleton< Resource >.Instance.Load< GameObject >( "Char/prefabs/pizza_box" );
			CreatePizzaDummy();
			curPizzaIdx = 0; // 피자 사물을 넣기 위함.
			accPizzaTime = 1f;
			throwPizza.Clear();

			AddPizza(); // 기본 피자 증가
			SetLastPizzaCount();
		}

		/// <summary>
		/// Empty slot objects spaced PIZZA_HEIGHT apart on local z. Slots below curPizzaIdx hold
		/// one box as their first child.
		/// </summary>
		protected GameObject[] pizzas = new GameObject[ PIZZA_MAX ];
		/// <summary>
		/// Boxes detached by ThrowPizza, kept so that ClearPizza can destroy them.
		/// </summary>
		protected List< GameObject > throwPizza = new List< GameObject >();
		/// <summary>
		/// Gives each slot a random rotation about its local z, then derives cosIdxWeight from the
		/// table length.
		/// </summary>
		protected virtual void CreatePizzaDummy()
		{
			for( int i = 0; i < PIZZA_MAX; i++ ) {
				pizzas[ i ] = new GameObject( "pizza_" + i );
				pizzas[ i ].transform.parent = pizzaDummy;
				pizzas[ i ].transform.localPosition = new Vector3( 0, 0, PIZZA_HEIGHT * i );
				pizzas[ i ].transform.localEulerAngles = new Vector3( 0, 0, UnityEngine.Random.Range( 0f, 360f ) );
				pizzas[ i ].transform.localScale = Vector3.one;
			}

			cosIdxWeight = _cosTable.Length / PIZZA_MAX;
		}

		protected void PizzaEffectOnOff()
		{
		}

		/// <summary>
		/// 피자를 한판 추가시킨다
		/// </summary>
		public virtual void AddPizza()
		{
			// A dead character gains nothing. The player's score rises for every box, even one
			// past the visible slots; beyond PIZZA_MAX - 1 visible boxes, extras only raise
			// hiddenPizzaCount.
			if( isDeath ) {
				return;
			}

			if( this.IsPlayer() ) {
				Singleton< GameMain >.Instance.Score++;
			}

			if( curPizzaIdx >= PIZZA_MAX - 1 ) {
				hiddenPizzaCount++;
				return;
			}

			// The box goes into the next free slot with a z scale of PIZZA_HEIGHT.
			GameObject newPizza = GameObject.Instantiate( pizzaBox );
			newPizza.transform.parent = pizzas[ curPizzaIdx ].transform;
			newPizza.transform.localPosition = Vector3.zero;
			newPizza.transform.localEulerAngles = Vector3.zero;
			newPizza.transform.localScale = new Vector3( 1f, 1f, PIZZA_HEIGHT );

			// Boxes in slots 0, 3, 6 and so on get their shadow one physics step later through
			// PizzaShadowOn; the other stacked boxes cast none.
			if( curPizzaIdx == 0 || curPizzaIdx % 3 == 0 ) {
				newPizza.GetComponent< MeshRenderer >().castShadows = false;
				StartCoroutine( PizzaShadowOn( newPizza ) );
			}
			else {
				newPizza.GetComponent< MeshRenderer >().castShadows = false;
			}

			curPizzaIdx++;
			SetLastPizzaCount();

			PizzaEffectOnOff();
		}

		/// <summary>
		/// Waits for the next fixed update; the null check covers a box destroyed in between.
		/// </summary>
		private IEnumerator PizzaShadowOn( GameObject pizza )
		{
			yield return new WaitForFixedUpdate();
			if( pizza != null ) {
				pizza.GetComponent< MeshRenderer >().castShadows = true;
			}
		}

		/// <summary>
		/// Destroys every stacked box and every thrown box and zeroes both counts; for a live
		/// player, GameMain's lastPizzaCount is updated as well.
		/// </summary>
		public virtual void ClearPizza()
		{
			for( int i = curPizzaIdx - 1; i >= 0; i-- ) {
				if( pizzas[ i ] != null && pizzas[ i ].transform.childCount > 0 ) {
					Destroy( pizzas[ i ].transform.GetChild( 0 ).gameObject );
				}
			}
			curPizzaIdx = 0;
			hiddenPizzaCount = 0;
			SetLastPizzaCount();

			for( int i = 0; i < throwPizza.Count; i++ ) {
				Destroy( throwPizza[ i ] );
			}
			throwPizza.Clear();

			PizzaEffectOnOff(); // 이펙트 제거
		}

		/// <summary>
		/// Visible boxes plus those counted beyond the slot limit.
		/// </summary>
		public int GetPizzaCount()
		{
			return curPizzaIdx + hiddenPizzaCount;
		}

		/// <summary>
		/// Npc한테 피자준다
		/// </summary>
		/// <returns>The give to NPC.</returns>
		/// <param name="requestCount">Request count.</param>
		public virtual int PizzaGiveToNpc( int requestCount )
		{
			// One pizza is kept: the request is capped at count - 1 and taken first from the
			// hidden count, then from the top visible slots. With 3 visible, 2 hidden and a
			// request of 4, hidden goes to -2, so curPizzaIdx drops to 1 and slots 1 and 2 lose
			// their boxes. The score drops by the amount given, which is returned and stored.
			int maxCount = GetPizzaCount() - 1;
			int curIdx = curPizzaIdx;

			if( maxCount < requestCount ) {
				requestCount = maxCount;
			}

			hiddenPizzaCount -= requestCount;
			if( hiddenPizzaCount < 0 ) {
				curPizzaIdx = Mathf.Max( 0, curPizzaIdx - Mathf.Abs( hiddenPizzaCount ) );
				hiddenPizzaCount = 0;
			}
			for( int i = curPizzaIdx; i < curIdx; i++ ) {
				Destroy( pizzas[ i ].transform.GetChild( 0 ).gameObject );
			}

			Singleton< GameMain >.Instance.Score -= requestCount;
			lastGivePizza = requestCount;

			PizzaEffectOnOff(); // 이펙트 제거
			SetLastPizzaCount();

			return requestCount;
		}

		/// <summary>
		/// 체크인으로 피자를 넘겨준다
		/// </summary>
		public virtual int PizzaGiveToCheckPoint()
		{
			// The count includes hidden boxes, so the return can exceed the visible stack: 49
			// visible and 3 hidden returns 52 and leaves one box.
			int pizzaCount = GetPizzaCount();

			// Slot 0 keeps its box, so after a delivery the stack is back to one pizza. The score
			// loses the full count, which includes that kept box; the checkpoint caller writes its
			// earlier score back.
			for( int i = 1; i < curPizzaIdx; i++ ) {
				Destroy( pizzas[ i ].transform.GetChild( 0 ).gameObject );
			}

			Singleton< GameMain >.Instance.Score -= pizzaCount;
			// A delivery resets the amount that GetLastGivePizza reports.
			lastGivePizza = 0;

			PizzaEffectOnOff(); // 이펙트 제거

			curPizzaIdx = 1;
			this.hiddenPizzaCount = 0;

			SetLastPizzaCount();

			return pizzaCount;
		}

		/// <summary>
		/// Npc한테 얼마큼의 피자를 줬는지
		/// </summary>
		public int GetLastGivePizza()
		{
			return lastGivePizza;
		}

		/// <summary>
		/// 남은 피자 갯수를 넘겨준다
		/// </summary>
		protected void SetLastPizzaCount()
		{
			// Only a live player writes its count to GameMain, and ResurrectionPizza rebuilds up
			// to that number. ThrowPizza runs after OnDeath sets isDeath, so the stored value
			// keeps the count from before the death.
			if( this.IsPlayer() && !IsDeath() && Singleton< GameMain >.CheckInstance() ) {
				Singleton< GameMain >.Instance.lastPizzaCount = GetPizzaCount();
			}
		}

		/// <summary>
		/// Detaches each stacked box, turns its shadow on, adds a rigidbody with a random push
		/// (±3500 sideways on x and z, 4000 to 10000 up) and keeps it in throwPizza. The slots are
		/// left empty and the counts zeroed.
		/// </summary>
		public virtual void ThrowPizza()
		{
			for( int i = curPizzaIdx - 1; i >= 0; i-- ) {
				if( pizzas[ i ] != null ) {
					GameObject newPizza = pizzas[ i ].transform.GetChild( 0 ).gameObject;
					newPizza.transform.parent = null;
					newPizza.GetComponent< MeshRenderer >().castShadows = true;
					Rigidbody rig = newPizza.AddComponent< Rigidbody >();
					rig.AddForce( new Vector3( UnityEngine.Random.Range( -3500f, 3500f ), UnityEngine.Random.Range( 4000f, 10000f ), UnityEngine.Random.Range( -3500f, 3500f ) ) );
					throwPizza.Add( newPizza );
				}
			}

			PizzaCrashEffect();

			curPizzaIdx = 0;
			hiddenPizzaCount = 0;
			SetLastPizzaCount();

			PizzaEffectOnOff(); // 이펙트 제거
		}

		/// <summary>
		/// 피자가 왓다갔다 하는 이펙트
		/// </summary>
		protected void PizzaCrashEffect()
		{
			// Only the player has effectIngred, so for NPCs this returns at once.
			if( effectIngred == null ) {
				return;
			}

			effectIngred.transform.position = this.transform.position;
			Singleton< Effect >.Instance.ShowEffect( this.effectIngred );
		}
		#endregion

		#region Shuffle Function
		/// <summary>
		/// Phases of the stack's sway: every jumping frame sets JUMP_END, and once landed the state
		/// moves to BACK and then alternates between BACK and FRONT.
		/// </summary>
		protected enum ShuffleState {
			FRONT,
			BACK,
			JUMP_END
		}

		/// <summary>
		/// Keeps the anchor 1.8 above the right hand and 4 along the character's right. Each frame
		/// it moves every slot's world position along the character's forward axis by frame time
		/// times that slot's table weight. While jumping the stack leans back until the top slot is
		/// more than curMaxDist away. When landed it swings by the distances from the top slot to
		/// lastPos and to the point one unit forward of lastPos.
		/// </summary>
		protected virtual void UpdatePizza()
		{
			if( this.pizzaDummy == null ) {
				return;
			}

			if( handTransform ) {
				pizzaDummy.position = handTransform.position + Vector3.up * ( 1.8f ) + this.transform.right * ( 4f );
			}

			Vector3 pos = Vector3.zero;
			Vector3 lastPos = pizzaDummy.position;
			// Uses the top slot's weight times 100, the same factor as the jumping step.
			float curMaxDist = _cosTable[ ( this.pizzas.Length - 1 ) * this.cosIdxWeight ] * 100f;
			// The 12-unit thresholds are multiplied by 1 / localScale.x, so at scale 2 they become
			// 6.
			float pizzaScale = 1f / transform.localScale.x;

			// lastPos is the anchor raised by the top slot's local z offset; both distances are
			// measured from the top slot to it and to a point one forward unit ahead.
			lastPos.y = lastPos.y + pizzas[ pizzas.Length - 1 ].transform.localPosition.z;
			float distDummy2LastPizza = Vector3.Distance( lastPos, pizzas[ pizzas.Length - 1 ].transform.position );
			float distDummy2DummyForward = Vector3.Distance( lastPos + transform.forward, pizzas[ pizzas.Length - 1 ].transform.position );

			for( int i = 0; i < pizzas.Length; i++ ) {
				pos = pizzas[ i ].transform.position;
				float dt = 0f;

				if( IsJumping() ) {
					dt = Time.deltaTime * _cosTable[ i * cosIdxWeight ] * SHUFFLE_SPEED;
					if( distDummy2LastPizza <= curMaxDist ) {
						pos += ( -this.transform.forward ) * dt * 100f;
					}
					shuffleState = ShuffleState.JUMP_END;
					// Every jumping frame resets the landed sway to begin in JUMP_END at full
					// weight 1.
					shuffleBlend = 0f;
					shuffleWeight = 1.0f;
				}
				else {
					switch( shuffleState ) {
						case ShuffleState.JUMP_END:
							dt = Time.deltaTime * _cosTable[ i * cosIdxWeight ] * SHUFFLE_SPEED;
							if( distDummy2DummyForward < 12f * pizzaScale || distDummy2LastPizza < distDummy2DummyForward ) {
								pos += ( this.transform.forward ) * dt * 80f * shuffleBlend;
							}
							else {
								shuffleState = ShuffleState.BACK;
								shuffleBlend = 0f;
							}
							break;
						case ShuffleState.FRONT:
							dt = Time.deltaTime * _cosTable[ i * cosIdxWeight ] * SHUFFLE_SPEED;
							if( distDummy2DummyForward < 12f * this.shuffleWeight * pizzaScale || distDummy2LastPizza < distDummy2DummyForward ) {
								pos += ( this.transform.forward ) * dt * 35f * shuffleBlend * shuffleWeight;
							}
							else {
								shuffleState = ShuffleState.BACK;
								shuffleBlend = 0f;
							}
							break;
						case ShuffleState.BACK:
							dt = Time.deltaTime * _cosTable[ i * cosIdxWeight ] * SHUFFLE_SPEED;
							if( distDummy2LastPizza < 12f * this.shuffleWeight * pizzaScale || distDummy2LastPizza > distDummy2DummyForward ) {
								pos += ( -this.transform.forward ) * dt * 35f * shuffleBlend * shuffleWeight;
							}
							else {
								shuffleState = ShuffleState.FRONT;
								shuffleBlend = 0f;
							}
							break;
					}
				}

				pizzas[ i ].transform.position = pos;
			}

			// A slot that switches state sets shuffleBlend to 0, so the slots after it in the same
			// frame do not move; from the next frame the blend is 1 again.
			shuffleBlend = 1.0f;
			// From 1 after a jump, the weight reaches the 0.1 floor after about 3.3 s.
			this.shuffleWeight = Mathf.Max( shuffleWeight - ( Time.deltaTime * 0.27f ), 0.1f );

			// Every SHUFFLE_TIME seconds of accumulated frame time, both direction fields flip.
			if( accPizzaTime >= SHUFFLE_TIME ) {
				pizzaVertDir = ( pizzaVertDir == PizzaDir.FORWARD ? PizzaDir.BACK : PizzaDir.FORWARD );
				this.pizzaHorizDir = ( ( this.pizzaHorizDir == PizzaDir.LEFT ) ? PizzaDir.RIGHT : PizzaDir.LEFT );

				accPizzaTime = 0f;
			}
			else {
				accPizzaTime += Time.deltaTime;
			}
		} // UpdatePizza

		protected PizzaDir pizzaVertDir = PizzaDir.FORWARD;
		protected PizzaDir pizzaHorizDir;
		protected float accPizzaTime = 1.5f;

		protected float shuffleBlend;
		/// <summary>
		/// Stays this small until the first jump raises it to 1.
		/// </summary>
		protected float shuffleWeight = 0.0333f;
		protected ShuffleState shuffleState;

		/// <summary>
		/// The number of filled slots, which is also the index of the next free slot.
		/// </summary>
		protected int curPizzaIdx; // 현재 인덱스

		protected int cosIdxWeight = 1;

		// 마지막에 피자를 준 갯수
		protected int lastGivePizza = 0;

		// 표시 안한 피자 숫자
		int hiddenPizzaCount = 0;
		#endregion

		// talk function
		#region Talk Function
		private GameObject talkObj;
		private TextMesh textMesh;

		/// <summary>
		/// The first basic line comes after a random 3 to 20 s; the bubble object is created by the
		/// first Talk call.
		/// </summary>
		protected void LoadTalk()
		{
			showTime = 0;
			nextShowTime = Time.time + Random.Range( 3f, 20f );
		}

		/// <summary>
		/// Builds a 3D text bubble 50 units above the character on the MapObject layer and parents
		/// it there. It gets a LookAtStatic with world vector (0, 0, -1), the font of FontManager's
		/// NPC_TALK style and shadows off, and its text starts empty.
		/// </summary>
		protected void MakeTalkObject()
		{
			talkObj = new GameObject( "Talk" );
			talkObj.transform.position = this.transform.position + new Vector3( 0, 50f, 0 );
			talkObj.transform.parent = this.transform;
			talkObj.layer = LayerMask.NameToLayer( "MapObject" );

			LookAtStatic look = talkObj.AddComponent< LookAtStatic >();
			look.lookWorldVector = new Vector3( 0, 0, -1f );

			textMesh = talkObj.AddComponent< TextMesh >();
			GUIStyle style = Singleton< FontManager >.Instance.GetStyle( FontManager.Styles.NPC_TALK );
			textMesh.font = style.font;
			textMesh.GetComponent< Renderer >().sharedMaterial = style.font.material;
			textMesh.alignment = TextAlignment.Center;
			textMesh.anchor = TextAnchor.UpperCenter;
			textMesh.fontSize = 84;
			textMesh.characterSize = 1.0f;
			textMesh.text = string.Empty;

			talkObj.GetComponent< Renderer >().castShadows = false;
			talkObj.GetComponent< Renderer >().receiveShadows = false;
		}

        /// <summary>
        /// 말풍선을 캐릭터 머리 위에 맞춘다
        /// </summary>
        protected void LateUpdateTalk() {
            if( talkObj != null ) {
                talkObj.transform.position = this.transform.position + new Vector3( 0, 50f, 0 );
            }
        }

		/// <summary>
		/// NPCs hide the bubble on death, and Resurrection shows it again.
		/// </summary>
		private void DisableTalk()
		{
			if( talkObj ) {
				talkObj.SetActive( false );
			}
		}

		private void EnableTalk()
		{
			if( talkObj ) {
				talkObj.SetActive( true );
			}
		}

		/// <summary>
		/// 멀리 떨어지면 안보이게 한다
		/// </summary>
		protected void UpdateTalkPosition()
		{
			// Hides the bubble when it is more than 120 units from GameMain's current character
			// and shows it again once closer.
			if( talkObj == null ) {
				return;
			}

			Vector3 pos = this.transform.position;
			float distance = Vector3.Distance( Singleton< GameMain >.Instance.CurrentCharacter.transform.position, pos );
			if( distance > 120f ) {
				talkObj.SetActive( false );
				return;
			}

			if( !talkObj.activeSelf ) {
				talkObj.SetActive( true );
			}
		}
		#endregion


		#region Talking
		/// <summary>
		/// showTime ends the current line, and nextShowTime schedules the next basic line.
		/// </summary>
		float showTime;
		float nextShowTime;
		GUIStyle talkStyle;

		/// <summary>
		/// While showTime is in the future the current line stays. Afterwards the text is blanked
		/// every frame, and once nextShowTime passes TalkBasic picks a new line. A line set at t=10
		/// shows until 13, and the next one comes 4 to 10 s after 10.
		/// </summary>
		protected virtual void UdpateTalk()
		{
			this.UpdateTalkPosition();

			if( showTime > Time.time ) {
				return;
			}
			if( textMesh != null ) {
				textMesh.text = string.Empty;
			}

			if( nextShowTime < Time.time ) {
				this.TalkBasic();
				return;
			} // if
		} // UdpateTalk

		/// <summary>
		/// The player's line is chosen by the current character type through GameMain; NPCs use the
		/// "HOBO" entry of the talk table.
		/// </summary>
		virtual public void TalkBasic()
		{
			if( showTime > Time.time ) {
				return;
			}

			if( talkObj == null ) {
				MakeTalkObject();
			}

			if( IsPlayer() ) {
				textMesh.text = Singleton< TableTalk >.Instance.GetTalkBasic( Singleton< GameMain >.Instance.CurrentCharBase.MyInfo.charType.ToString() );
			}
			else {
				textMesh.text = Singleton< TableTalk >.Instance.GetTalkBasic( "HOBO" );
			}


			showTime = Time.time + 3f;
			nextShowTime = Time.time + Random.Range( 4f, 10f );
		}

		/// <summary>
		/// Player-only event lines like this one show for 5 s and set nextShowTime 999 s ahead, so
		/// basic chatter stops for that long. The other event Talk methods below do the same.
		/// </summary>
		virtual public void TalkKillPlayer()
		{
			if( !this.IsPlayer() ) {
				return;
			}

			if( talkObj == null ) {
				MakeTalkObject();
			}

			textMesh.text = Singleton<TableTalk>.Instance.GetTalkKillPlayer(MyInfo.charType.ToString());
			showTime = Time.time + 5f;
			nextShowTime = Time.time + Random.Range( 999f, 999f );
		}

		/// <summary>
		/// OnCollisionEnterPlayer calls this on each checkpoint delivery.
		/// </summary>
		virtual public void TalkPizzaDelivery()
		{
			if( !this.IsPlayer() ) {
				return;
			}

			if( talkObj == null ) {
				MakeTalkObject();
			}

			textMesh.text = Singleton<TableTalk>.Instance.GetTalkPizzaDelivery(MyInfo.charType.ToString());
			showTime = Time.time + 5f;
			nextShowTime = Time.time + Random.Range( 999f, 999f );
		}

		virtual public void TalkPizzaLost()
		{
			if( !this.IsPlayer() ) {
				return;
			}

			if( talkObj == null ) {
				MakeTalkObject();
			}

			textMesh.text = Singleton<TableTalk>.Instance.GetTalkPizzaLost(MyInfo.charType.ToString());
			showTime = Time.time + 5f;
			nextShowTime = Time.time + Random.Range( 999f, 999f );
		}

		virtual public void TalkDeathByNPC()
		{
			if( !this.IsPlayer() ) {
				return;
			}

			if( talkObj == null ) {
				MakeTalkObject();
			}

			// If the lookup throws, the error is logged and the text and timers are left as they
			// were.
			try {
				textMesh.text = Singleton<TableTalk>.Instance.GetTalkDeathByNPC(MyInfo.charType.ToString());
			}
			catch( System.Exception ex ) {
				Debug.LogError( ex );
				return;
			}
			showTime = Time.time + 5f;
			nextShowTime = Time.time + Random.Range( 999f, 999f );
		}

		virtual public void TalkDeathByObject()
		{
			if( !this.IsPlayer() ) {
				return;
			}

			if( talkObj == null || MyInfo == null ) {
				MakeTalkObject();
			}

			try {
				textMesh.text = Singleton<TableTalk>.Instance.GetTalkDeathByObject(MyInfo.charType.ToString());
			}
			catch( System.Exception ex ) {
				Debug.LogError( ex );
				return;
			}
			showTime = Time.time + 5f;
			nextShowTime = Time.time + Random.Range( 999f, 999f );
		}
		#endregion
	}
}
