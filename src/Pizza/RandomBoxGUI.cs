/*
 * Runs a full-screen character draw overlay. FadeIn starts a fade to an opaque background; once it
 * is full, UpdateGUI (through UpdateChar) builds a separate camera scene and shows the draw
 * buttons, and the PlayRandomBox coroutine animates a draw, picks a random common character,
 * grants it and sets which buttons come next. The five buttons are created in OnAttach and
 * answered through the global BUTTON_CLICKED event, and their layout is rebuilt from curButtonMode
 * whenever the screen ratio changes. FadeOut tears the scene down and restores the main camera,
 * filter and main GUI, and one alpha field drives both fades. Each time curButtonMode changes, the
 * code repositions, then shows, then fades the buttons in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talmeria;
using Talmeria.Up;
using Talmeria.Pizza;



namespace Talmeria.Pizza {
	public class RandomBoxGUI : UpBehaviour , UIChild  {
		/// <summary>
		/// Which buttons are on offer: PLAY shows only btPlay, TRY only the draw button (btBlank,
		/// or btGetGift in FREE_COMMON), PLAY_RETRY both, and NONE none.
		/// </summary>
		protected enum ButtonMode {
			NONE,
			PLAY,
			TRY,
			PLAY_RETRY
		}
		
		
		/// <summary>
		/// How the session draws: NORMAL takes 100 gold per paid draw, FREE_COMMON draws from the
		/// gift button, and DAILY_GIFT draws by itself as soon as the scene is built.
		/// </summary>
		public enum RandomBoxMode {
			NORMAL,
			FREE_COMMON,
			DAILY_GIFT,
			GET_GIFT
		}








		protected UIButton btBack;
		protected UIButton btPlay;
		protected UIButton btBlank;
		protected UIButton btGetGift;
		/// <summary>
		/// btBlank is the 100 gold draw, btGetGift the free draw and btMovieChance the redraw after
		/// a rewarded video; the last two are given btBlank's rect, so they take its slot on
		/// screen.
		/// </summary>
		protected UIButton btMovieChance;



		protected Texture2D bg;
		protected Texture2D bgRecruit;


		/// <summary>
		/// Overlay opacity from 0 to 1, raised during fade-in and lowered during fade-out by
		/// UpdateGUI; it also gates scene building and IsOverlapDone.
		/// </summary>
		protected float alpha = 1.0f;
		
		protected Rect rcCharName;
		/// <summary>
		/// rcCharName2 is rcCharName shifted one pixel right and down, where a black copy of the
		/// text is drawn first as a shadow under the white one.
		/// </summary>
		protected Rect rcCharName2;
		
		protected bool isShow = true;

		protected float opScale = 0.8f;
		
		
		
		protected bool isFadeIn;
		/// <summary>
		/// isFadeIn tells UpdateGUI which way to move alpha and lets FadeOut run only once;
		/// isMovieChance is set by PlayRandomBox when a duplicate NORMAL draw earns a video redraw.
		/// </summary>
		protected bool isMovieChance;
		
		protected GameObject randomBoxChar;
		protected GameObject effect;
		protected GameObject questionMark;
		protected GameObject reqruitBack;
			
		protected AudioClip clipButton;
		protected AudioClip clipChoice;
		
		
		/// <summary>
		/// Index into myChars of the last drawn character, from CharManager.GetCharIndex; it stays
		/// -1 until a draw finishes.
		/// </summary>
		protected int curCharIdx	= -1;



		
		/// <summary>
		/// Video redraws granted since the last paid draw or FadeIn; PlayRandomBox offers another
		/// only while this is below 2.
		/// </summary>
		protected int rePlayCount;

		protected ButtonMode curButtonMode;
		protected RandomBoxMode randomBoxMode;
		/// <summary>
		/// Character list fetched in MakeCharSelectScene; null means the scene is not built, which
		/// DrawGUI, UpdateChar and the gift button all check.
		/// </summary>
		protected List<CharManager.CharGetInfo> myChars = null;
		
		protected UnityEngine.Camera	charCam = null;
		/// <summary>
		/// Post effect filter that was active before the scene switched it to NORMAL; FadeOut puts
		/// it back.
		/// </summary>
		protected PostEffect.EffectType oldEffectType;
		
		protected bool	isShowCharName = false;
		/// <summary>
		/// True while the draw coroutine runs; the draw, video and video-end paths check it so a
		/// second draw cannot start on top.
		/// </summary>
		protected bool	isPlayRandomBox = false;







		/// <summary>
		/// True once the fade-out has taken alpha down to about zero.
		/// </summary>
		public bool IsOverlapDone {
			get {
				if(alpha <= 0.001f)
					return true;
				else
					return false;
			}
		}
		
		
		/// <summary>
		/// Loads sounds and textures, creates the five buttons at UI order 101 and hides them all
		/// (SetShow(false) hides btBack too), then subscribes to clicks and screen-ratio changes.
		/// OnDettach undoes the same steps, so the two are paired.
		/// </summary>
		public void OnAttach() {
        	clipButton = Singleton<Resource>.Instance.Load<AudioClip>("SFX/chick");
        	clipChoice = Singleton<Resource>.Instance.Load<AudioClip>("SFX/random_ch");
			
			btBack = new UIButton();
			btBack.Create("UI/back_01", "UI/back_02");
			Singleton<UIRoot>.Instance.AddChild(btBack, 101);
			
	        btPlay = new UIButton();
	        btPlay.Create("UI/play_01", "UI/play_02");
			Singleton<UIRoot>.Instance.AddChild(btPlay, 101);
			btPlay.SetShow(false);
			
	        btBlank = new UIButton();
	        btBlank.Create("UI/100_01", "UI/100_02");
			Singleton<UIRoot>.Instance.AddChild(btBlank, 101);
			btBlank.SetShow(false);
			
			btGetGift = new UIButton();
			btGetGift.Create("UI/get_gift_01", "UI/get_gift_02");
			Singleton<UIRoot>.Instance.AddChild(btGetGift, 101);
			btGetGift.SetShow(false);


			btMovieChance = new UIButton();
			btMovieChance.Create("UI/ch_reload_01", "UI/ch_reload_02");
			Singleton<UIRoot>.Instance.AddChild(btMovieChance, 101);
			btMovieChance.SetShow(false);




			bg = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_color");
			bgRecruit = Singleton<Resource>.Instance.Load<Texture2D>("Effect/recruit_bg");


			SetButtonLabel();
			SetButtonPosition();
			SetShow(false);
			
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
		}
		
		public void OnDettach() {
			Singleton<UIRoot>.Instance.DeleteChild(btBack);
			Singleton<UIRoot>.Instance.DeleteChild(btPlay);
			Singleton<UIRoot>.Instance.DeleteChild(btBlank);
			Singleton<UIRoot>.Instance.DeleteChild(btGetGift);
			Singleton<UIRoot>.Instance.DeleteChild(btMovieChance);
			
			Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
			Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
		}
		
		protected void SetButtonPosition() {
			if (Singleton<GameMain>.Instance.IsLandscape()) {
				SetButtonPositionWide();
			} else {
				SetButtonPositionPortrait();
			}
		}

		/// <summary>
		/// Landscape layout at 0.8 scale; the buttons' bottom edges sit a quarter of btBlank's
		/// height above the screen bottom.
		/// </summary>
		protected void SetButtonPositionWide() {
			SetButtonScale(0.8f);
		

			btBack.SetPosition(40 * Singleton<UIRoot>.Instance.Scale, 30 * Singleton<UIRoot>.Instance.Scale);
			
			int fromBottom = (int)(Screen.height - btBlank.Height * 0.25f);
			
			if (curButtonMode == ButtonMode.PLAY) {
				btPlay.SetPosition(Screen.width * 0.5f - btPlay.Width * 0.5f, fromBottom - btPlay.Height);
			} else if (curButtonMode == ButtonMode.TRY) {
				btBlank.SetPosition(Screen.width * 0.5f - btBlank.Width * 0.5f, fromBottom - btBlank.Height);
				btGetGift.SetRect(btBlank.GetRect());
			} else if (curButtonMode == ButtonMode.PLAY_RETRY) {
				const int numButton = 2;
				int gap = btPlay.Width / 3;
				
				// Two buttons centred with a gap of a third of btPlay's width: on a 1280 wide
				// screen with both 300 wide, gap is 100, total 700, pos 290, so btPlay lands at x
				// 290 and btBlank at x 690.
				int total = gap * (numButton - 1) + btPlay.Width + btBlank.Width;
				
				int pos = (int)((Screen.width - total) / 2f);
				
				for (int i = 0; i < numButton; i++) {
					UIButton bt = null;
					switch (i) {
					case 0:
						bt = btPlay;
						break;
					case 1:
						bt = btBlank;
						break;
					}
					bt.SetPosition(pos, fromBottom - bt.Height);
					pos += bt.Width + gap;
				}
			}
			
			// The video button always copies btBlank's rect, and its visibility follows
			// isMovieChance, so it replaces the paid button in the same place.
			btMovieChance.SetRect(btBlank.GetRect());
			btMovieChance.SetShow(isMovieChance);

			// In landscape the name strip covers the top 15% of the screen.
			rcCharName = new Rect(0, Screen.height * 0f, Screen.width, Screen.height * 0.15f);
			rcCharName2.Set(rcCharName.x + 1, rcCharName.y + 1, rcCharName.width, rcCharName.height);
		}

		/// <summary>
		/// Portrait layout at 0.9 scale; buttons' top edges sit 1.5 btPlay heights above the
		/// bottom, leaving half a height below them, and the name strip spans 5% to 25% of the
		/// height.
		/// </summary>
		protected void SetButtonPositionPortrait() {
			SetButtonScale(0.9f);
		
			btBack.SetPosition(40 * Singleton<UIRoot>.Instance.Scale, 30 * Singleton<UIRoot>.Instance.Scale);
			
			int fromBottom = (int)(Screen.height - btPlay.Height * 1.5f);
			
			if (curButtonMode == ButtonMode.PLAY) {
				btPlay.SetPosition(Screen.width * 0.5f - btPlay.Width * 0.5f, fromBottom);
			} else if (curButtonMode == ButtonMode.TRY) {
				btBlank.SetPosition(Screen.width * 0.5f - btBlank.Width * 0.5f, fromBottom);
				btGetGift.SetRect(btBlank.GetRect());
			} else if (curButtonMode == ButtonMode.PLAY_RETRY) {
				const int numButton = 2;
				int gap = btPlay.Width / 3;
				
				int total = gap * (numButton - 1) + btPlay.Width + btBlank.Width;
				
				int pos = (int)((Screen.width - total) / 2f);
				
				for (int i = 0; i < numButton; i++) {
					UIButton bt = null;
					switch (i) {
					case 0:
						bt = btPlay;
						break;
					case 1:
						bt = btBlank;
						break;
					}
					bt.SetPosition(pos, fromBottom);
					pos += bt.Width + gap;
				}
			}
			
			btMovieChance.SetRect(btBlank.GetRect());
			btMovieChance.SetShow(isMovieChance);

			rcCharName = new Rect(0, Screen.height * 0.05f, Screen.width, Screen.height * 0.2f);
			rcCharName2.Set(rcCharName.x + 1, rcCharName.y + 1, rcCharName.width, rcCharName.height);
		}
		
		/// <summary>
		/// Each layout method calls this first, before any button Width or Height is read.
		/// </summary>
		protected void SetButtonScale(float opScale) {
			this.opScale		= opScale;
			
			btBack.SetScale(opScale);
			btPlay.SetScale(opScale);
			btBlank.SetScale(opScale);
			btGetGift.SetScale(opScale);
			btMovieChance.SetScale(opScale);
		}

		protected void SetButtonLabel() {		
		}

		/// <summary>
		/// Shows or hides buttons according to curButtonMode; btBack is never toggled here in
		/// FREE_COMMON, and in NONE only btBack is touched.
		/// </summary>
		public void SetShow(bool b) {
			isShow = b;		
			if (randomBoxMode != RandomBoxMode.FREE_COMMON)
				btBack.SetShow(b);
			
			switch (curButtonMode) {
			case ButtonMode.PLAY:
				btPlay.SetShow(b);
				btBlank.SetShow(false);
				btGetGift.SetShow(false);
				if (isMovieChance)
					btMovieChance.SetShow(b);
				break;
			case ButtonMode.PLAY_RETRY:
				btPlay.SetShow(b);
				if (isMovieChance)
					btMovieChance.SetShow(b);
				else {
					btBlank.SetShow(b);
					btGetGift.SetShow(false);
				}
				break;
			case ButtonMode.TRY:
				btPlay.SetShow(false);
				btBlank.SetShow(b);
				btGetGift.SetShow(false);
				btMovieChance.SetShow(false);
				break;
			}
		}
		
		public void SetScale(float sc) {
		}
		
		public bool IsShow() {
			return isShow;
		}
		
		/// <summary>
		/// Starts a session: alpha begins at 0 so UpdateGUI fades the background in. FREE_COMMON
		/// goes straight to TRY so the gift button fades in with the overlay; other modes stay at
		/// NONE and get their buttons from MakeCharSelectScene.
		/// </summary>
		public void FadeIn(RandomBoxMode mode) {
			curButtonMode = ButtonMode.NONE;
			
			randomBoxMode = mode;

			isFadeIn		= true;
			isMovieChance	= false;
			alpha			= 0.0f;
			
			rePlayCount = 0;
			
			SetShow(true);
			
			if (mode == RandomBoxMode.FREE_COMMON) {
				btBack.SetShow(false);
				Debug.Log("btBack.SetShow (false);");
				curButtonMode = ButtonMode.TRY;
			} else {
				
				btBack.FadeIn(0.35f);
			}
			
			FadeInButton();
		}
		
		/// <summary>
		/// In PLAY_RETRY the video button takes precedence over the gift or paid draw button.
		/// </summary>
		public void FadeInButton() {
			switch (curButtonMode) {
			case ButtonMode.PLAY:
				btPlay.FadeIn(0.35f);
				break;
			case ButtonMode.PLAY_RETRY:
				btPlay.FadeIn(0.35f);
				if(isMovieChance)
					btMovieChance.FadeIn(0.35f);
				else if(randomBoxMode == RandomBoxMode.FREE_COMMON)
					btGetGift.FadeIn(0.35f);
				else
					btBlank.FadeIn(0.35f);
				break;				
			case ButtonMode.TRY:
			if(randomBoxMode == RandomBoxMode.FREE_COMMON){
				btGetGift.FadeIn(0.35f);
				btBlank.SetShow(false);
			} else {
				btBlank.FadeIn(0.35f);
				btGetGift.SetShow(false);
			}
				break;				
			}
		}
		
		/// <summary>
		/// Mirrors FadeInButton, except that PLAY_RETRY also fades the video button whether or not
		/// a video chance is on.
		/// </summary>
		public void FadeOutButton() {
			switch (curButtonMode) {
			case ButtonMode.PLAY:
				btPlay.FadeOut(0.35f);
				break;
			case ButtonMode.PLAY_RETRY:
				btPlay.FadeOut(0.35f);
				if(randomBoxMode == RandomBoxMode.FREE_COMMON)
					btGetGift.FadeOut(0.35f);
				else
					btBlank.FadeOut(0.35f);
				btMovieChance.FadeOut(0.35f);
				break;				
			case ButtonMode.TRY:
				if(randomBoxMode == RandomBoxMode.FREE_COMMON)
					btGetGift.FadeOut(0.35f);
				else
					btBlank.FadeOut(0.35f);
				break;				
			}
		}
		
		/// <summary>
		/// Closes the overlay: brings back the main camera, main GUI and saved filter, destroys
		/// every scene object, and starts the fade-out.
		/// </summary>
		public void FadeOut() {
			if(!isFadeIn)
				return;
			
			isFadeIn		= false;

			// Starting from full opacity lets the background cover the screen while the main
			// camera comes back, then UpdateGUI fades it away.
			alpha			= 1.0f;

			Singleton<Talmeria.Up.Camera>.Instance.Main.enabled = true;
			
			Singleton<GameMain>.Instance.mainGUI.SetShow(true);
			// Back or Escape during the opening fade comes before MakeCharSelectScene, so no filter
			// was saved and no scene exists yet.
			if (charCam != null) {
				Singleton<GameMain>.Instance.postEffect.SetFilter(oldEffectType);
				Object.Destroy(charCam.gameObject);
			}
			charCam = null;
			Object.Destroy(questionMark);
			questionMark = null;
			Object.Destroy(reqruitBack);
			reqruitBack = null;
			Object.Destroy(randomBoxChar);
			randomBoxChar = null;
			
			// Destroys the model held in each myChars entry before the list is dropped.
			for (int i = 0; myChars != null && i < myChars.Count; i++) {
				Object.Destroy(myChars[i].go);
				myChars[i].go = null;
			}
						
			myChars = null;
			
			btBack.FadeOut(0.35f);
			FadeOutButton();
		}
		
		/// <summary>
		/// Handles the global click event; param[0] is the clicked button.
		/// </summary>
		public void OnButtonClicked(object[] param) {
			UIButton bt = (UIButton)param[0];
			
			// The click sound plays for every BUTTON_CLICKED this observer receives, before the
			// button is checked.
			Singleton<Sound>.Instance.PlayOnce(clipButton, 1);
			
			if (bt == btBack) {
				FadeOut();
			} else if (bt == btPlay) {
				if (myChars != null && myChars.Count > 0) {
					Debug.Log("OnButtonClicked : " + curCharIdx);
					
					// The drawn character is reserved for the next game, and switched at once if
					// the game is still waiting to start.
					Singleton<GameMain>.Instance.ReserveChangeCharacter(myChars[curCharIdx].charType);
					if (Singleton<GameMain>.Instance.IsWaitForStart) {
						Singleton<GameMain>.Instance.ChangeCharacter(myChars[curCharIdx].charType);
					}
				}
				
				Singleton<GameMain>.Instance.mainGUI.HideTopButtons();
				Singleton<GameMain>.Instance.SetFirstFlag(false);
				Singleton<GameMain>.Instance.PlayNewGame();
				
				Singleton<AnalyticsManager>.Instance.SendPlayOn();
				
				isMovieChance = false;
				FadeOut();
			} else if (bt == btBlank) {
				// Below 100 gold the draw button hides itself instead of drawing.
				if (Singleton<GameMain>.Instance.Gold < 100) {
					btBlank.SetShow(false);
				} else {
					if (isPlayRandomBox == false) {
						StartCoroutine(PlayRandomBox());
					}					
				}
			} else if (bt == btGetGift && myChars != null) {
				// A tap during the opening fade, before the scene exists, is ignored. Hiding the
				// button first blocks a second tap, since this branch has no isPlayRandomBox check.
				btGetGift.SetShow(false);
				StartCoroutine(PlayRandomBox());
			} else if (bt == btMovieChance) {
						// The video is offered only when no draw is running and an ad is ready;
						// OnVungleEnd runs when it ends.
						if (isPlayRandomBox == false && ChartBoostManager.Instance.HasRewardedVideo() == true){
							ChartBoostManager.Instance.ShowRewardedVideo(OnVungleEnd);
						}
			}
		}
		
		/// <summary>
		/// After the video, starts a free draw (isFreeChance, so no gold is taken); if a draw is
		/// already running only the analytics event is sent.
		/// </summary>
		void OnVungleEnd() {
			if (isPlayRandomBox == false) {
				StartCoroutine(PlayRandomBox(true));	
			}			
			Singleton<AnalyticsManager>.Instance.SendAdWatched();
		}
		
		public void OnChangeScreenRatio() {
			SetButtonPosition();
			
			// Camera distances match those set in MakeCharSelectScene: 90 for landscape, 120 for
			// portrait.
			if (Singleton<GameMain>.Instance.IsLandscape()) {
				if (charCam != null) {
					charCam.transform.position = new Vector3(0, 17, 90);
				}
			} else {
				if (charCam != null) {
					charCam.transform.position = new Vector3(0, 17, 120);
				}
			}
		}
		
		/// <summary>
		/// Alpha moves 1.8 per second, so each fade takes about 0.56 s. On reaching full during
		/// fade-in the main GUI is hidden; during fade-out the method returns early, skipping the
		/// scene update and Escape handling.
		/// </summary>
		public bool UpdateGUI(bool keyHold) {
			if (isFadeIn) {
				if (alpha < 1.0f) {
					alpha += Time.deltaTime * 1.8f;
					
					if (alpha > 1.0f) {
						alpha = 1.0f;
						Singleton<GameMain>.Instance.mainGUI.SetShow(false);
					}
				}
			} else {
				alpha -= Time.deltaTime * 1.8f;
				
				if (alpha < 0.0f) {
					alpha = 0.0f;
					SetShow(false);
				}
				
				return true;			
			}
						
			// Runs every fade-in frame but builds the scene only once, after alpha has reached 1.
			UpdateChar();
			
			if (!keyHold) {
				// Escape closes the overlay only while btBack is visible, so not during a draw or
				// in FREE_COMMON before one.
				if (Input.GetKeyDown(KeyCode.Escape) && btBack.IsShow()) {
					FadeOut();
				}
			}

			return true;
		}
		
		public void DrawGUI() {
			// Shows the drawn character's name with its one-pixel shadow once a draw has finished.
			if (isShow && myChars != null && randomBoxChar != null && isShowCharName) {
				GUI.color = Color.black;
				GUI.Label(rcCharName2, myChars[curCharIdx].charName, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
				GUI.color = Color.white;
				GUI.Label(rcCharName, myChars[curCharIdx].charName, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
			}
			
			// Before the first character appears, DAILY_GIFT and FREE_COMMON show a title string
			// in the name strip instead.
			if (randomBoxMode == RandomBoxMode.DAILY_GIFT && randomBoxChar == null && isShow && isFadeIn) {
				GUI.color = Color.black;
				GUI.Label(rcCharName2, StringTable.Get(StringKey.DAILY_GIFT), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
				GUI.color = Color.white;
				GUI.Label(rcCharName, StringTable.Get(StringKey.DAILY_GIFT), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
			} else if (randomBoxMode == RandomBoxMode.FREE_COMMON && randomBoxChar == null && isShow && isFadeIn) {
				GUI.color = Color.black;
				GUI.Label(rcCharName2, StringTable.Get(StringKey.FIRST_GIFT), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
				GUI.color = Color.white;
				GUI.Label(rcCharName, StringTable.Get(StringKey.FIRST_GIFT), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
			}
			
			// The background texture is drawn only while myChars is null: during fade-in before
			// the scene exists and during fade-out after teardown; in between the character camera
			// fills the screen.
			if (myChars != null)
				return;
				
			if (!isShow)
				return;
			
			Color oldColor = GUI.color;
			
			GUI.color = new Color(1, 1, 1, alpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bg);
			
			GUI.color = oldColor;
		}
		
		/// <summary>
		/// Builds the scene once the fade-in is complete, and for DAILY_GIFT starts the draw
		/// straight away.
		/// </summary>
		protected void UpdateChar() {
			if (alpha < 1)
				return;
			
			if (myChars == null) {
				MakeCharSelectScene();
				
				if (randomBoxMode == RandomBoxMode.DAILY_GIFT) {
					StartCoroutine(PlayRandomBox());
				}
			}
		}
		#region Private & Protected Methods
		/// <summary>
		/// Saves and replaces the post filter, fetches the character list, shows the draw buttons,
		/// spawns the question mark and backdrop, and creates the character camera.
		/// </summary>
		protected void MakeCharSelectScene() {
			oldEffectType = Singleton<GameMain>.Instance.postEffect.GetCurFilter();
			Singleton<GameMain>.Instance.postEffect.SetFilter(PostEffect.EffectType.NORMAL);
			
			myChars = Singleton<CharManager>.Instance.GetCharInfo();
			
			isShowCharName	= false;
			
			// With less than 100 gold the mode is left as it was, so a NORMAL session keeps NONE
			// and shows no draw button, while FREE_COMMON is already TRY.
			if (Singleton<GameMain>.Instance.Gold >= 100)
				curButtonMode = ButtonMode.TRY;
				
			SetButtonPosition();
			
			SetShow(true);
			FadeInButton();
			
			Singleton<GameMain>.Instance.postEffect.SetFilter(PostEffect.EffectType.NORMAL);
			
			questionMark = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/recruit_qm");
			Util.SetLayerChild(questionMark.transform, LayerMask.NameToLayer("RandomBox"));
			
			// DAILY_GIFT uses its own backdrop; every other mode uses the recruit backdrop.
			if (randomBoxMode == RandomBoxMode.DAILY_GIFT) {
				reqruitBack = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/DailyBack");
			} else {
				reqruitBack = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/ReqruitBack");
			}
			Util.SetLayerChild(reqruitBack.transform, LayerMask.NameToLayer("RandomBox"));
			
			
			// Camera placed on the positive z axis and turned 180 degrees to face back toward the
			// origin, where the draw effect and model are placed.
			GameObject obj = new GameObject("CharCamera");
			charCam = obj.AddComponent<UnityEngine.Camera>();
			charCam.fieldOfView = 40;
			
			if (Singleton<GameMain>.Instance.IsLandscape()) {
				charCam.transform.position = new Vector3(0, 17, 90);
			} else {
				charCam.transform.position = new Vector3(0, 17, 120);
			}
			charCam.transform.eulerAngles = new Vector3(0, 180, 0);
			
			charCam.clearFlags = CameraClearFlags.Color;
			charCam.backgroundColor = Util.ToColor(255, 243, 171, 255);
			// Depth 1 with a mask of only the RandomBox layer, and the main camera is switched
			// off, so only the draw scene renders on a solid background.
			charCam.depth = 1;
			charCam.nearClipPlane = 10;
			charCam.farClipPlane = 1000;
			
			charCam.cullingMask = LayerMask.GetMask("RandomBox");

			Singleton<Talmeria.Up.Camera>.Instance.Main.enabled = false;
		}
		
		/// <summary>
		/// Replaces the shader of every material on every child renderer with the built-in Diffuse
		/// shader.
		/// </summary>
		protected void SetShaderDefault(GameObject charObj) {
			Renderer[] renderers = charObj.GetComponentsInChildren<Renderer>();
			
			for (int i = 0; i < renderers.Length; i++) {
				for (int j = 0; j < renderers[i].materials.Length; j++) {
					renderers[i].materials[j].shader = Shader.Find("Diffuse");
				}
			}
		}

		/// <summary>
		/// Plays one draw: spins the question mark, spawns the effect, loads a random common
		/// character, grants it, then picks and shows the next buttons. isFreeChance skips the gold
		/// cost for video redraws.
		/// </summary>
		IEnumerator PlayRandomBox(bool isFreeChance = false) {
			isPlayRandomBox	= true;
			
			btBack.SetShow(false);
			
			if (randomBoxChar) {
				Object.Destroy(randomBoxChar);
				randomBoxChar	= null;
			}

			questionMark.SetActive(true);
			questionMark.GetComponent<Animation>().Play("Rotate");
			
			FadeOutButton();
			
			Singleton<Sound>.Instance.PlayOnce(clipChoice, 1);
			
			// The question mark spins for 1.6 s, then the backdrop is hidden and the effect plays
			// for 0.1 s before the model appears.
			yield return new WaitForSeconds(1.6f);
			reqruitBack.SetActive(false);
			
			effect = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/RecruitFX");
			effect.transform.position = new Vector3(0, 15, 15);
			Util.SetLayerChild(effect.transform, LayerMask.NameToLayer("RandomBox"));
			yield return new WaitForSeconds(0.1f);
			
			questionMark.GetComponent<Animation>().Play("Idle");
			questionMark.SetActive(false);
			
			switch(randomBoxMode) {
			case RandomBoxMode.NORMAL : {
					List<CharManager.CharType> commonList = Singleton<CharManager>.Instance.GetCommonCharacters();
					CharManager.CharType charT = commonList[Random.Range(0, commonList.Count)];
				
					randomBoxChar = Singleton<CharManager>.Instance.Load(charT, false);
				}
				break;
				
			case RandomBoxMode.DAILY_GIFT : {
					List<CharManager.CharType> commonList = Singleton<CharManager>.Instance.GetCommonCharacters();
					CharManager.CharType charT = commonList[Random.Range(0, commonList.Count)];
				
					randomBoxChar = Singleton<CharManager>.Instance.Load(charT, false);
				} break;
			case RandomBoxMode.FREE_COMMON : {
					List<CharManager.CharType> commonList = null;
					CharManager.CharType charT;
					// Picks again while the chosen character's kept flag is set and CharManager
					// still reports a locked common one, so it stops at an unowned character, or
					// takes the first pick once all are owned; the flag is read from myChars at
					// the type's value plus 4.
					do {
						commonList = Singleton<CharManager>.Instance.GetCommonCharacters();
						charT = commonList[Random.Range(0, commonList.Count)];
					} while (myChars[(int)charT + 4].keep && Singleton<CharManager>.Instance.HasLockedCommonCharacter());
				
					randomBoxChar = Singleton<CharManager>.Instance.Load(charT, false);
				} break;
			}
			
			Util.SetLayerChild(randomBoxChar.transform, LayerMask.NameToLayer("RandomBox"));
			
			CharBase charBase = randomBoxChar.GetComponent<CharBase>();
			
			CharManager.CharType charType = charBase.MyInfo.charType;
			
			curCharIdx	= Singleton<CharManager>.Instance.GetCharIndex(charType);

			// The audio listener and CharBase are stripped so the model is only a display figure,
			// turned to face the camera and spun by RotateTransform.
			AudioListener.Destroy(randomBoxChar.GetComponent<AudioListener>());
			Object.Destroy(charBase);

			SetShaderDefault(randomBoxChar);
			
			randomBoxChar.transform.Rotate(Vector3.up, 180);
			
			Talmeria.Up.RotateTransform rot	= randomBoxChar.AddComponent<Talmeria.Up.RotateTransform>();
			rot.speed		= -0.3f;
			
			// Grants the draw per mode. NORMAL charges 100 gold unless free and unlocks only a new
			// character; DAILY_GIFT also stores the draw time, and FREE_COMMON sets beginner
			// progress.
			switch (randomBoxMode) {
			case RandomBoxMode.NORMAL:
				if (!isFreeChance) {
					Singleton<GameMain>.Instance.Gold -= 100;
					rePlayCount = 0;
				}
				isMovieChance = false;
				
				if (!myChars[curCharIdx].keep) {
					Singleton<FileCharacter>.Instance.AddCharacter(charType.ToString());
					Singleton<Achievement>.Instance.SetAchievement(Achievement.ACHIEVEMENT.UNLOCK_CHARACTER, 1);
					
					if (Singleton<FileOption>.Instance.likeUsStep == 0) {
						Singleton<FileOption>.Instance.likeUsStep = 1;
						Singleton<GameMain>.Instance.SaveToFile_Option();
					}
					
				} else {
					// Trace: paid duplicate sets the count to 1 with a chance; a video duplicate
					// raises it to 2 with a chance; a further video duplicate gets none until the
					// next paid draw.
					if(rePlayCount < 2){
						isMovieChance = true;
						rePlayCount++;
					}
				}
				
				break;
			case RandomBoxMode.DAILY_GIFT:
				Singleton<FileCharacter>.Instance.AddCharacter(charType.ToString());
				Singleton<Achievement>.Instance.SetAchievement(Achievement.ACHIEVEMENT.UNLOCK_CHARACTER, 1);
			
				Singleton<FileOption>.Instance.lastDailyGiftTime = System.DateTime.Now.Ticks;
				Singleton<GameMain>.Instance.SaveToFile();
				
				isMovieChance = false;
				break;
			case RandomBoxMode.FREE_COMMON:
				Singleton<FileCharacter>.Instance.AddCharacter(charType.ToString());
				Singleton<Achievement>.Instance.SetAchievement(Achievement.ACHIEVEMENT.UNLOCK_CHARACTER, 1);

				Singleton<FileOption>.Instance.beginnerProgress = 1;
				
				isMovieChance = false;
				break;
			}
			
			// A newly won character is marked kept in the list and recorded as new, then saved.
			if (!myChars[curCharIdx].keep) {
				myChars[curCharIdx].keep = true;
				Singleton<FileCharacter>.Instance.AddNewChar(myChars[curCharIdx].charType.ToString());
				Singleton<GameMain>.Instance.SaveToFile();
			}
			
			yield return new WaitForSeconds(0.5f);
			
			// NORMAL offers a retry when gold allows another paid draw or a video chance was
			// earned; otherwise, and in every other mode, only Play is shown.
			if (randomBoxMode == RandomBoxMode.NORMAL) {
				if(Singleton<GameMain>.Instance.Gold >= 100){
					curButtonMode = ButtonMode.PLAY_RETRY;
				}else{
					if(isMovieChance){
						curButtonMode = ButtonMode.PLAY_RETRY;
					}else{
						curButtonMode = ButtonMode.PLAY;
					}
				}
			} else {
				curButtonMode = ButtonMode.PLAY;
			}
			
			isShowCharName = true;
			
			SetButtonPosition();
			
			SetShow(true);
			FadeInButton();
			
			isPlayRandomBox = false;
			
			// btBack is shown again at the end of every draw, whatever the mode.
			btBack.SetShow(true);
		}
		#endregion
	}
}
