/*
 * Runs the pizza game as a single MonoBehaviour singleton. Start creates the shared managers,
 * loads saved progress and options, then launches StartGame, which registers event observers, sets
 * up the camera, picks the character and offers either the daily gift or the play button. Later
 * play flows through events: _PlayNewGame raises RESPAWN and GAME_START, and their handlers reset
 * the character, camera and score. Score, TopScore and Gold keep their display strings current on
 * every assignment. Update watches screen orientation each frame and eases the camera after the
 * character. LoadFromFile and SaveToFile copy state between this object and FileCharacter,
 * FileOption and Achievement.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

using Talmeria.Up;
using Camera = Talmeria.Up.Camera;
using Event = Talmeria.Up.Event;
using Touch = Talmeria.Up.Touch;

namespace Talmeria.Pizza
{

	public class GameMain : Singleton<GameMain>
	{
		public enum EventList
		{
			REWIND_POSITION, 		// rewind position  (rewindLength : float)
			RESPAWN,
			GAME_START,
			GAME_OVER,
			CHARACTER_DIE,
			CHANGE_SCREEN_RATIO,
			JUMP_END,
			TAKE_PLAYERS_PIZZA,
			BUTTON_CLICKED,
			LOADING_BEGIN,
			LOADING_END,
			LANGUAGE_CHANGED,
		};

		protected const long FREE_GIFT_TIME = 216000000000L;

		private const float CONTINUE_INTERVAL = 120;
		private const float EARN_INTERVAL = 120;

		public MainGUI			mainGUI;

		protected bool isLandscape = false;
		protected bool isNewRecordCheck = false;
		protected GameObject	curChar = null;
		protected CharBase		curCharBase = null;
		protected UnityEngine.Camera	mainCam;
		protected Light			mainLight;
		protected SoundBGM		soundBGM = new SoundBGM();
		protected Quaternion	mainCamRot = Quaternion.identity;

		protected float			playStartTime;
		
		/// <summary>
		/// Set true by Event_GameStart and by DoContinueGame.
		/// </summary>
		public			bool	IsGamePlay = false;
		protected		CInt	score_;
		protected		CInt	topScore_;
		protected		CInt	gold_;
		public			bool	punched = false;
		public			bool	gangGened = false;

		public		GameObject CurrentCharacter{	get{ return curChar; }	}
		public		CharBase   CurrentCharBase{		get{ return curCharBase; }	}

		/// <summary>
		/// Set true in Start and cleared by _PlayNewGame and DoContinueGame.
		/// </summary>
		public	bool		IsWaitForStart		{ get; set; }
		public	PostEffect	postEffect			{ get; protected set; }


		public	SoundBGM	bgm { get{ return soundBGM; } } 


		/// <summary>
		/// Setting the score may also raise TopScore. The new-record popup appears only while the
		/// GUI is in GAME_PLAYING, the score is above 20, and it has not yet been shown this game.
		/// _PlayNewGame clears isNewRecordCheck so the popup can appear again.
		/// </summary>
		public int	Score
		{
			get { return score_.Value; }
			set
			{
				score_.Value = value;
				// Uses < so a score that only ties the best is not taken as a new record.
				if(TopScore < score_.Value)
				{
					TopScore = score_.Value;
					if(mainGUI.CurState == MainGUI.State.GAME_PLAYING
						&& value > 20
						&& !isNewRecordCheck
						)
					{
						mainGUI.ShowNewRecord();
						isNewRecordCheck = true;
					}
				}
				ScoreToString = Talmeria.Up.Util.Num2Comma3(score_.Value);
			}
		}
		public int	TopScore
		{
			get { return topScore_.Value; }
			set
			{
				topScore_.Value = value;
				// The stored string carries the "Best " prefix, so callers display it as is.
				TopScoreToString = "Best " + Talmeria.Up.Util.Num2Comma3(topScore_.Value);
			}
		}

		public string		ScoreToString { get; protected set; }
		public string		TopScoreToString { get; protected set; }



		/// <summary>
		/// Only an increase is reported to analytics and animated, and only once mainGUI and its
		/// gold icon exist. For example, going from 30 to 90 gives a delta of 60, which is at least
		/// 50, so the icon pops 4 times. Decreases, and loads made before mainGUI is assigned, only
		/// update the value and the string.
		/// </summary>
		public int	Gold
		{
			get { return gold_.Value; }
			set
			{
				if(gold_.Value < value
					&& mainGUI != null
					&& mainGUI.iconGold != null
					)
				{
					int delta = value - gold_.Value;
					AnalyticsManager.Instance.SendGemsReceived(delta);
					if(delta >= 50)
						mainGUI.iconGold.PoppingOnce(4);
					else
						mainGUI.iconGold.PoppingOnce(2);
				}
				gold_.Value = value;
				GoldToString = Talmeria.Up.Util.Num2Comma3(gold_.Value);
			}
		}
		
		/// <summary>
		/// Starts non-null so GoldToString can be read before Gold is first assigned.
		/// </summary>
		private string goldToString_ = string.Empty;
		public string		GoldToString {	get{ return goldToString_; }	protected set{ goldToString_ = value; }	}
		
		

		/// <summary>
		/// Both accessors look up the light by object name on first use and cache it. Only
		/// LightShadows.None counts as off, so a Soft setting reads as on, while the setter only
		/// ever writes None or Hard.
		/// </summary>
		public bool 	IsShadowOff
		{
			get 
			{ 
				if(mainLight == null)
				{
					mainLight = GameObject.Find("Directional light").GetComponent<Light>();
				}
				return mainLight.shadows == LightShadows.None;
			}

			set
			{
				if(mainLight == null)
				{
					mainLight = GameObject.Find("Directional light").GetComponent<Light>();
				}
				mainLight.shadows = value ? LightShadows.None : LightShadows.Hard;
			}
		}

		/// <summary>
		/// MAX means no reservation. ChangeCharacter and ChangeCharacterRandom load the reserved
		/// type instead of their own choice, then reset it to MAX.
		/// </summary>
		private	CharManager.CharType	reserveCharType	= CharManager.CharType.MAX;

		/// <summary>
		/// FontManager is created here before LoadFromFile sets its language. LoadFromFile runs
		/// before StartGame so the current character, gold and best score are set before StartGame
		/// chooses a character.
		/// </summary>
		void Start(){


			GooglePlayManager.Create();
			AnalyticsManager.Create();
			LoadingGUI.Create();


			MapEngine.Create();
			Touch.Create();
			FontManager.Create();
			UnityAdsManager.Create();
			NativeManager.Create();
			MainGUI.Create();
			IAPManager.Create();

			soundBGM.Load();

			mainCam = Camera.Instance.Main;

			postEffect		= mainCam.gameObject.AddComponent<PostEffect>();


			IsWaitForStart 	= true;
			Touch.Instance.CurTouchMode = Touch.TouchMode.CLASSIC;

			LoadFromFile();
			StartCoroutine(StartGame());
		}

		protected float	lastCatchHimTime = 0;
		protected float	lastRunAway = 0;
		protected float	lastThanks = 0;

		/// <summary>
		/// The observers are registered before the CHANGE_SCREEN_RATIO notification below, so that
		/// notification reaches Event_ChangeScreenRatio and sets the initial camera angle and FOV.
		/// </summary>
		IEnumerator StartGame()
		{
			Event.Instance.RegisterObserver(EventList.RESPAWN, Event_Respawn);
			Event.Instance.RegisterObserver(EventList.CHANGE_SCREEN_RATIO, Event_ChangeScreenRatio);
			Event.Instance.RegisterObserver(EventList.GAME_START, Event_GameStart);
			Event.Instance.RegisterObserver(EventList.GAME_OVER, Event_GameOver);
			Event.Instance.RegisterObserver(EventList.CHARACTER_DIE, Event_CharacterDie);
			Event.Instance.RegisterObserver(EventList.JUMP_END, Event_JumpEnd);
			Event.Instance.RegisterObserver(EventList.REWIND_POSITION, Event_RewindPosition);

			LoadingGUI.Instance.Clear();
			// Stores the scene's starting camera rotation. Event_ChangeScreenRatio restores this
			// rotation every time and only changes the pitch.
			mainCamRot = mainCam.transform.rotation;
			Camera.Instance.GrabScreen.ClearScreenShot();

			mainGUI = MainGUI.Instance;
			mainGUI.CurState = MainGUI.State.TOP;
			UIRoot.Instance.AddChild(mainGUI, -101);

			soundBGM.Play(SoundBGM.BGMList.AMBIENT);
			// Gives CheckLandscape its starting orientation, so Update reacts only to later
			// changes.
			isLandscape = Screen.width > Screen.height ? true : false;

			Event.Instance.NotifyObservers(EventList.CHANGE_SCREEN_RATIO);

			// Falls back to the default character when the current one is not kept and
			// expCharCount has run out. Otherwise the saved character is used.
			if(!CharManager.Instance.CheckKeep(CharManager.Instance.CurChar)
				&&  FileCharacter.Instance.expCharCount <= 0
				)
				ChangeCharacter(CharManager.Instance.GetDefaultCharacter());
			else
				ChangeCharacter(CharManager.Instance.CurChar);

			// On the gift path, CheckDailyGift pops the play button after the popup closes.
			// Otherwise the button appears after 1.5 seconds.
			if(CanDailyGift())
			{
				StartCoroutine(CheckDailyGift());
				yield break;
			}
			else
			{
				yield return new WaitForSeconds(1.5f);
				mainGUI.PopPlayButton();
			}

			yield return new WaitForSeconds(3);
		}


		/// <summary>
		/// Polls once per frame until the popup stops showing. Only then is the gift marked as
		/// taken and play offered.
		/// </summary>
		IEnumerator CheckDailyGift()
		{
			mainGUI.ShowRandomBoxPopup(RandomBoxGUI.RandomBoxMode.DAILY_GIFT);
			while(mainGUI.IsShow()) yield return 0;
			RewardGUI.isFreeGiftTaken = true;
			mainGUI.PopPlayButton();
		}
		/// <summary>
		/// DateTime ticks are 100 ns units, so dividing by 10,000,000 gives whole seconds left
		/// until a day after the last gift. Integer division truncates toward zero, so with 0.5 s
		/// left rest is 0 and the gift is available. If the last gift was 12 hours ago, rest is
		/// 43200 and the result is false. The stored time is only read here.
		/// </summary>
		public bool CanDailyGift()
		{
			long t = System.DateTime.Now.Ticks;
			long nextTime = FileOption.Instance.lastDailyGiftTime + System.TimeSpan.TicksPerDay;
			long rest = (nextTime - t)/10000000;

			if(rest < 1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Removal is skipped when Event has no instance, so teardown does not depend on which
		/// singleton is released first.
		/// </summary>
		public override void ReleaseInstance()
		{
			base.ReleaseInstance();

			if(Event.CheckInstance())
			{
				Event.Instance.RemoveObserver(EventList.RESPAWN, Event_Respawn);
				Event.Instance.RemoveObserver(EventList.CHANGE_SCREEN_RATIO, Event_ChangeScreenRatio);
				Event.Instance.RemoveObserver(EventList.GAME_START, Event_GameStart);
				Event.Instance.RemoveObserver(EventList.GAME_OVER, Event_GameOver);
				Event.Instance.RemoveObserver(EventList.CHARACTER_DIE, Event_CharacterDie);
				Event.Instance.RemoveObserver(EventList.JUMP_END, Event_JumpEnd);
				Event.Instance.RemoveObserver(EventList.REWIND_POSITION, Event_RewindPosition);
			}
		}


		/// <summary>
		/// Range with int arguments excludes the upper bound, so MAX itself is never picked as a
		/// random type.
		/// </summary>
		private void ChangeCharacterRandom()
		{
			CharManager.Instance.DestroyAllCharacter();
			if(reserveCharType == CharManager.CharType.MAX)
				curChar = CharManager.Instance.Load( (CharManager.CharType)UnityEngine.Random.Range(0, (int)CharManager.CharType.MAX), true );
			else
				curChar = CharManager.Instance.Load( reserveCharType, true );

			curCharBase	= curChar.GetComponent<CharBase>();
			curCharBase.OnTurn( InputState.DRAG_DIRECTION.UP );

			curChar.transform.position = curCharBase.DefaultPosition;
			reserveCharType = CharManager.CharType.MAX;
		}

		/// <summary>
		/// Takes effect on the next ChangeCharacter or ChangeCharacterRandom call, for example the
		/// one made by Event_Respawn.
		/// </summary>
		public void ReserveChangeCharacter( CharManager.CharType t )
		{
			Debug.Log("ReserveChangeCharacter : " + t.ToString() ); 
			reserveCharType = t;
		}

		/// <summary>
		/// Destroys every loaded character, loads the reserved type if one is set (otherwise t),
		/// faces it UP, moves it to its default position and clears the reservation.
		/// </summary>
		public void ChangeCharacter(CharManager.CharType t)
		{
			Debug.Log("ChangeCharacter 1 :" + t.ToString() );
			CharManager.Instance.DestroyAllCharacter();
			if(reserveCharType == CharManager.CharType.MAX)
			{
				Debug.Log("Max");
				curChar = CharManager.Instance.Load( t, true );
			}
			else
			{
				Debug.Log("reserveCharType : " + reserveCharType);
				curChar = CharManager.Instance.Load( reserveCharType, true );
			}

			curCharBase	= curChar.GetComponent<CharBase>();
			curCharBase.OnTurn( InputState.DRAG_DIRECTION.UP );
			
			curChar.transform.position = curCharBase.DefaultPosition;
			reserveCharType = CharManager.CharType.MAX;
			Debug.Log("ChangeCharacter 2 :" + curChar.ToString() );
		}
		/// <summary>
		/// Each cut scene has its own 5-second cooldown. If it is shown at 10 s, calls are ignored
		/// until 15 s. The other two cut scenes follow the same pattern.
		/// </summary>
		public void ShowCutSceneCatchHim()
		{
			if(Time.time < lastCatchHimTime) return;
			StartCoroutine(_ShowCutSceneCatchHim());
		}

		IEnumerator _ShowCutSceneCatchHim()
		{
			lastCatchHimTime = Time.time + 5;
			mainGUI.csCatchHim.SlideShow();
			yield break;
		}

		public void ShowCutSceneRunAway()
		{
			if(Time.time < lastRunAway) return;
			StartCoroutine(_ShowCutSceneRunAway());
		}

		IEnumerator _ShowCutSceneRunAway()
		{
			lastRunAway = Time.time + 5;
			mainGUI.csRunAway.SlideShow();
			yield break;
		}

		public void ShowCutSceneThanks()
		{
			if(Time.time < lastThanks) return;
			StartCoroutine(_ShowCutSceneThanks());
		}

		IEnumerator _ShowCutSceneThanks()
		{
			lastThanks = Time.time + 5;
			mainGUI.csThanks.SlideShow();
			yield break;
		}

		/// <summary>
		/// The character is replaced first because ResetCamera reads the new character's position.
		/// </summary>
		public void Event_Respawn() 
		{
			ChangeCharacter( CharManager.Instance.CurChar );
			Event_ChangeScreenRatio();
			ResetCamera();

			Score = 0;
		}
		/// <summary>
		/// Places the camera 280 units ahead of the character on z. That is above the 260 limit in
		/// Update, so the camera then eases back into the 240–260 band.
		/// </summary>
		public void ResetCamera()
		{
			Camera.Instance.SmoothFovOff(false);
			Camera.Instance.SmoothLookAtOff(true);

			Vector3 camPos = mainCam.transform.position;
			camPos.y = 100;
			camPos.z = CurrentCharacter.transform.position.z + 280;
			mainCam.transform.position = camPos;
		}
		/// <summary>
		/// Restoring the saved rotation first keeps yaw and roll from the StartGame snapshot.
		/// Landscape uses a 31° pitch with 55 FOV, and portrait uses 45° with 90 FOV.
		/// </summary>
		public void Event_ChangeScreenRatio()
		{
			if(IsLandscape())
			{
				mainCam.transform.rotation = mainCamRot;
				Vector3 v = mainCam.transform.localEulerAngles;
				v.x = 31;
				mainCam.transform.localEulerAngles = v;

				mainCam.fieldOfView = 55;
			}
			else
			{
				mainCam.transform.rotation = mainCamRot;
				Vector3 v = mainCam.transform.localEulerAngles;
				v.x = 45;
				mainCam.transform.localEulerAngles = v;

				mainCam.fieldOfView = 90;
			}
		}

		public void PlayNewGame()
		{
			StartCoroutine(_PlayNewGame());
		}

		protected bool isFirst = true;

		public void SetFirstFlag(bool b)
		{
			isFirst = b;
		}
		/// <summary>
		/// The first play skips the fade. Later plays fade out for 0.8 s, respawn while the screen
		/// is covered, then fade in for 0.3 s before GAME_START.
		/// </summary>
		IEnumerator _PlayNewGame()
		{
			CharManager.Instance.SetPlayCharacter();

			if(isFirst)
			{

			}
			else
			{
				if(mainGUI.popupReward != null)
				{
					mainGUI.popupReward.HideReward();
				}

				GameMain.Instance.mainGUI.FadeOrangeOut();
				yield return new WaitForSeconds(0.8f);
				Event.Instance.NotifyObservers(EventList.RESPAWN);
				GameMain.Instance.mainGUI.FadeOrangeIn();
				yield return new WaitForSeconds(0.3f);
			}

			GameMain.Instance.IsWaitForStart = false;
			Event.Instance.NotifyObservers(EventList.GAME_START);
			

			isFirst = false;
			isNewRecordCheck = false;

			Debug.Log("FileCharacter.Instance.expCharCount:" + FileCharacter.Instance.expCharCount);
			Debug.Log("CharManager.Instance.GetCurrentCharInfo().keep:" + CharManager.Instance.GetCurrentCharInfo().keep);

            // A positive expCharCount drops by one per game for a character that is not kept. When
            // it reaches zero, oldCharacter is reserved, so the next respawn switches back to it.
            // A kept character clears the counter and saves immediately.
            if (Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount > 0)
            {           
                if(CharManager.Instance.GetCurrentCharInfo().keep == false)
                    Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount--;

                if (Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount <= 0)
                { 
                    Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount = 0;

                    Debug.Log("_PlayNewGame  1 : " + Talmeria.Up.Singleton<FileCharacter>.Instance.oldCharacter);
                    this.ReserveChangeCharacter(Talmeria.Up.Util.ToEnum<CharManager.CharType>(Talmeria.Up.Singleton<FileCharacter>.Instance.oldCharacter));
                }
                else if (Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount > 0 && CharManager.Instance.GetCurrentCharInfo().keep == true)
                { 
                    Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount = 0;
                    SaveToFile_Character();
                }
			}
			else if (CharManager.Instance.GetCurrentCharInfo().keep == false)
			{
                Debug.Log("_PlayNewGame 2 : " + CharManager.Instance.GetDefaultCharacter());
				ReserveChangeCharacter(CharManager.Instance.GetDefaultCharacter());

				Talmeria.Up.Singleton<FileCharacter>.Instance.expCharCount = 0;
				Talmeria.Up.Singleton<FileCharacter>.Instance.oldCharacter = CharManager.Instance.GetDefaultCharacter().ToString();
				SaveToFile_Character();
			}

			// Saves only when RemoveNewChar returns true.
			if(FileCharacter.Instance.RemoveNewChar( CharManager.Instance.CurChar.ToString()))
				SaveToFile();
		}


		/// <summary>
		/// playStartTime is read by Event_CharacterDie to report the whole seconds played. The cast
		/// truncates, so 42.9 s is sent as 42.
		/// </summary>
		public void Event_GameStart() 
		{
			Score = 0;
			playStartTime = Time.time;
			IsGamePlay = true;
		}

		public void Event_CharacterDie() 
		{
			AnalyticsManager.Instance.SendTimePerGame((int)(Time.time - playStartTime));
		}

		/// <summary>
		/// Progress is saved before the play button is offered again 1.5 s later.
		/// </summary>
		public void Event_GameOver() 
		{
			SaveToFile();
			StartCoroutine(PopPlayButton_());
		}

		IEnumerator PopPlayButton_()
		{
			yield return new WaitForSeconds(1.5f);
            mainGUI.PopPlayButton();
		}
		public void Event_JumpEnd()
		{
		}

		/// <summary>
		/// The first argument is unboxed straight to float. A boxed value of any other type, such
		/// as a double, throws InvalidCastException.
		/// </summary>
		public void Event_RewindPosition( object[] rewindLength )
		{
			float length = (float)rewindLength[0];
			RewindLastContinuePosition( length );
		}



		public int lastPizzaCount { get; set; }


		public void OnReadyForRecording(bool enabled)
		{
			if(enabled == false)
			{


			}
			else
			{

			}
		}

		/// <summary>
		/// Reacts only when the orientation actually flips, and a square screen keeps the current
		/// state. UI and fonts are rescaled before the notification, so observers see the new
		/// scale.
		/// </summary>
		protected void CheckLandscape()
		{
			if(isLandscape == true && Screen.width < Screen.height)
			{
				isLandscape = false;

				UIRoot.Instance.ReScale();
				FontManager.Instance.ReScale();
				Event.Instance.NotifyObservers(EventList.CHANGE_SCREEN_RATIO);
			}
			else if(isLandscape == false && Screen.height < Screen.width)
			{
				isLandscape = true;

				UIRoot.Instance.ReScale();
				FontManager.Instance.ReScale();
				Event.Instance.NotifyObservers(EventList.CHANGE_SCREEN_RATIO);
			}
		}

		public bool IsLandscape(){ return isLandscape; }


		public void SetCurvedWorld( float delta )
		{
		}

		public void ResetCurvedWorld()
		{
		}

		public void UpdateRealTimeCameraDistance()
		{
			mainCam.farClipPlane = 1200;
		}


		private float accCurvedDelta = 0;


		TutorialGUI	tutor = null;
		public void ShowTutorial()
		{
			StartCoroutine(StartTutorial());
		}
		/// <summary>
		/// Returns early if a tutorial is already open. The main GUI and any reward popup are
		/// hidden while it runs. The Escape key also ends the wait loop.
		/// </summary>
		IEnumerator StartTutorial()
		{
			if(tutor != null)
				yield break;

			
			tutor = this.gameObject.AddComponent<TutorialGUI>();
			UIRoot.Instance.AddChild(tutor, 1000);
			tutor.ShowTutorial();
			MainGUI.Instance.SetShow(false);

			bool	isReward = false;
			if(MainGUI.Instance.popupReward != null)
			{
				isReward = true;
				MainGUI.Instance.popupReward.HideReward();
			}

			while(tutor.IsShow())
			{
				if(Input.GetKeyDown(KeyCode.Escape))
					break;
				yield return 0;
			}

			// The teardown releases the scene, removes it from UIRoot and destroys the component.
			// Nulling the field lets ShowTutorial open a new tutorial later.
			tutor.ReleaseScene();
			UIRoot.Instance.DeleteChild(tutor);
			GameObject.Destroy(tutor);
			tutor = null;

			MainGUI.Instance.SetShow(true);
		}


		/// <summary>
		/// The saved pose that DoContinueGame restores, set by SetLastContinuePos and moved back by
		/// RewindLastContinuePosition.
		/// </summary>
		protected Vector3 	lastContinuePos = Vector3.zero;
		protected Quaternion lastContinueAngle = Quaternion.identity;
		/// <summary>
		/// Only FOREST and WALK_ROAD blocks qualify. Every other block type returns false.
		/// </summary>
		public static bool CheckContinueAvailBlock( BlockInfo.BlockType blockType )
		{
			switch(blockType)
			{
			case BlockInfo.BlockType.FOREST:
			case BlockInfo.BlockType.WALK_ROAD:
				return true;
			}
			return false;
		}
		public void SetLastContinuePos( Transform trans )
		{
			lastContinuePos = trans.position;
			lastContinueAngle = trans.rotation;
		}

		/// <summary>
		/// Moves the saved point back along world z. For example, z 500 with a length of 30 becomes
		/// 470.
		/// </summary>
		public void RewindLastContinuePosition(float RewindLength)
		{
			lastContinuePos += -Vector3.forward * (RewindLength);
		}

		/// <summary>
		/// Puts the character back at the saved pose and revives it and its pizza. The camera is
		/// reset before the screen ratio is applied, so the pitch and FOV match the current
		/// orientation.
		/// </summary>
		public void DoContinueGame()
		{
			Talmeria.Up.Singleton<GameMain>.Instance.IsGamePlay = true;

			CurrentCharacter.transform.position = lastContinuePos;
			CurrentCharacter.transform.rotation = lastContinueAngle;
			CurrentCharBase.Resurrection();
			CurrentCharBase.ResurrectionPizza();

			MapEngine.Instance.DestroyDynamicNPCByDistance(300);
			ResetCamera();
			Event_ChangeScreenRatio();
			IsWaitForStart = false;
		}

		/// <summary>
		/// Starting at -120 makes the first check compute -120 + 120 = 0. That is below
		/// realtimeSinceStartup once any time has passed, so a continue or earn is available from
		/// launch.
		/// </summary>
		public float LastContinueTime = -120;
		public float LastEarnTime = -120;

		/// <summary>
		/// Available only when strictly more than 120 real-time seconds have passed since
		/// LastContinueTime. AvailEarn below applies the same rule to LastEarnTime.
		/// </summary>
		public bool	AvailContinue()
		{
			if(LastContinueTime + CONTINUE_INTERVAL < Time.realtimeSinceStartup)
			{
				return true;
			}

			return false;
		}

		public bool	AvailEarn()
		{
			if(LastEarnTime + EARN_INTERVAL < Time.realtimeSinceStartup)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The language enum's name is passed as the table key.
		/// </summary>
		public void LoadDataTable(FontManager.Language language)
		{

			TableTalk.Instance.Load(language.ToString());
			TableCharacter.Instance.Load(language.ToString());
		}

		/// <summary>
		/// FileCharacter and FileOption are each loaded before their fields are read. Gold is
		/// assigned through its property, so GoldToString is refreshed as well.
		/// </summary>
		public void LoadFromFile()
		{
			FileCharacter.Instance.Load();
			Gold = FileCharacter.Instance.gold;
			TopScore = FileCharacter.Instance.bestScore;
			CharManager.Instance.CurChar = Talmeria.Up.Util.ToEnum<CharManager.CharType>(FileCharacter.Instance.currentCharacter);
			Debug.Log("LoadFromFile :" + CharManager.Instance.CurChar);
			FileOption.Instance.Load();
			Sound.Instance.Mute = FileOption.Instance.isMute;
			IsShadowOff = FileOption.Instance.isShadowOff;
			// Besides the light setting, objects tagged "shadow" are toggled to match.
			ChangeShadow(!IsShadowOff);

			// A vSyncCount of 2 waits for every second vertical blank. SaveToFile_Option reads
			// battery saving back from this exact value.
			if(FileOption.Instance.isBatterySave)
				QualitySettings.vSyncCount = 2;
			else
				QualitySettings.vSyncCount = 0;

			FontManager.Instance.CurrentLanguage =  Talmeria.Up.Util.ToEnum<FontManager.Language>(FileOption.Instance.language);

			Achievement.Instance.pizzaDeliveryOnce = FileOption.Instance.pizzaDevliveryOnce;
			Achievement.Instance.unlockCharCount = FileOption.Instance.characterUnlockCount;
			Achievement.Instance.unlockCharCountIncrease = FileOption.Instance.characterUnlockCountIncrease;

			Achievement.Instance.successUnlockChar_1 = FileOption.Instance.successUnlockChar_1;
			Achievement.Instance.successUnlockChar_5 = FileOption.Instance.successUnlockChar_5;
			Achievement.Instance.successUnlockChar_20 = FileOption.Instance.successUnlockChar_20;

			Achievement.Instance.successDelivery_25 = FileOption.Instance.successDelivery_25;
			Achievement.Instance.successDelivery_50 = FileOption.Instance.successDelivery_50;
			Achievement.Instance.successDelivery_150 = FileOption.Instance.successDelivery_150;
			Achievement.Instance.successDelivery_300 = FileOption.Instance.successDelivery_300;
		}


		/// <summary>
		/// Writes both save files, character data first.
		/// </summary>
		public void SaveToFile()
		{
			SaveToFile_Character();
			SaveToFile_Option();
		}

		public void SaveToFile_Character()
		{
			FileCharacter.Instance.gold = Gold;
			FileCharacter.Instance.bestScore = TopScore;
			// Stored as the enum name, which LoadFromFile parses back with ToEnum.
			FileCharacter.Instance.currentCharacter = CharManager.Instance.CurChar.ToString();
			FileCharacter.Instance.Save();
		}



		public void SaveToFile_Option()
		{
            FileOption.Instance.isMute = Talmeria.Up.Singleton<Sound>.Instance.Mute;
			FileOption.Instance.isShadowOff = IsShadowOff;

			// Any vSyncCount other than 2 is saved as battery saving off.
			if(QualitySettings.vSyncCount == 2)
				FileOption.Instance.isBatterySave = true;
			else
				FileOption.Instance.isBatterySave = false;

			FileOption.Instance.language = FontManager.Instance.CurrentLanguage.ToString();

			FileOption.Instance.pizzaDevliveryOnce = Achievement.Instance.pizzaDeliveryOnce;
			FileOption.Instance.characterUnlockCount = Achievement.Instance.unlockCharCount;
			FileOption.Instance.characterUnlockCountIncrease = Achievement.Instance.unlockCharCountIncrease;

			FileOption.Instance.successUnlockChar_1 = Achievement.Instance.successUnlockChar_1;
			FileOption.Instance.successUnlockChar_5 = Achievement.Instance.successUnlockChar_5;
			FileOption.Instance.successUnlockChar_20 = Achievement.Instance.successUnlockChar_20;

			FileOption.Instance.successDelivery_25 = Achievement.Instance.successDelivery_25;
			FileOption.Instance.successDelivery_50 = Achievement.Instance.successDelivery_50;
			FileOption.Instance.successDelivery_150 = Achievement.Instance.successDelivery_150;
			FileOption.Instance.successDelivery_300 = Achievement.Instance.successDelivery_300;
			FileOption.Instance.Save();
		}



		/// <summary>
		/// Sets the active state of every GameObject that FindGameObjectsWithTag returns for the
		/// "shadow" tag.
		/// </summary>
		public void ChangeShadow(bool b)
		{
			GameObject[] shadows = GameObject.FindGameObjectsWithTag("shadow");
			if(shadows != null)
			{
				for(int i = 0; i < shadows.Length; i++)
				{
					shadows[i].SetActive(b);
				}
			}
		}


		/// <summary>
		/// Each frame, the orientation is checked first, then the camera follows the character on z
		/// and x.
		/// </summary>
		void Update()
		{
			CheckLandscape();

			if(curChar != null)
			{
				float max = 260;
				float min = 240;
				if(isLandscape)
				{
					max = 260;
					min = 240;
				}

				// The z gap is kept between 240 and 260, and the correction grows with the
				// overshoot. At a gap of 280 the speed is (280 − 260 + 1) × 3.3 = 69.3 units/s
				// toward the character. At 230 the speed is 10 × 3.3 = 33 units/s away from it.
				float dist = mainCam.transform.position.z - curChar.transform.position.z;
				if(dist > max)
				{
					float delta = (Time.deltaTime * ((dist - max + 1) * 3.3f));
					mainCam.transform.position -= Vector3.forward * delta;
					SetCurvedWorld(delta * 0.0005f);
				}
				else if(dist < min)
				{
					dist = Mathf.Abs(min - dist);
					float delta = (Time.deltaTime * (dist * 3.3f));
					mainCam.transform.position += Vector3.forward * delta;
					SetCurvedWorld(-delta * 0.0005f);
				}


				float charPx = curChar.transform.position.x;
				float cameraPx = mainCam.transform.position.x;
				
				if(isLandscape)
				{
					min = -50;
					max = 50;
				}
				else
				{
					min = -80;
					max = 80;
				}
				
				// Gaps under 0.01 are ignored. Otherwise the camera closes at twice the gap per
				// second, and its x is clamped to ±50 in landscape or ±80 in portrait.
				dist = Mathf.Abs(charPx - cameraPx);
				
				if(dist > 0.01f)
				{
					if(charPx < cameraPx)
					{
						
						mainCam.transform.position += Vector3.left * Time.deltaTime * (dist * 2.0f);
						if(mainCam.transform.position.x < min)
						{
							mainCam.transform.position = new Vector3(min, mainCam.transform.position.y, mainCam.transform.position.z);
						}
					}
					else
					{
						mainCam.transform.position += Vector3.right * Time.deltaTime * (dist * 2.0f);
						if(mainCam.transform.position.x > max)
						{
							mainCam.transform.position = new Vector3(max, mainCam.transform.position.y, mainCam.transform.position.z);
						}
					}
				}
			}

			
		}
	}
}
