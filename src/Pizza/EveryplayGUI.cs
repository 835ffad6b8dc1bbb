/*
 * Shows a record button at the lower left, a share button in the same spot, and a blinking REC
 * label while a recording flag is set. OnAttach builds both buttons hidden, places them and
 * subscribes five game-event handlers, which OnDettach removes again. Clicking the record button
 * sets the flag and fades that button out. Game over clears the flag and fades the share button
 * in. The label blinks only if UpdateGUI runs each frame, because it is the only code that toggles
 * isShowRecText.
 */
using UnityEngine;

namespace Talmeria.Pizza
{
	public class EveryplayGUI : UIChild
	{
		/// <summary>
		/// absHeight takes the screen height in landscape and the width otherwise, and is
		/// recomputed on every ratio change.
		/// </summary>
		protected float sc;
		protected bool bShow = true;
		protected float absHeight;
		protected Rect rcRec;
		
		protected UIButton btRec;
		public UIButton btShare;
		
		protected bool isRecording;
		
		/// <summary>
		/// flipTime is the Time.time at which the REC label next toggles, and isShowRecText says
		/// whether DrawGUI draws it in the current phase.
		/// </summary>
		private float flipTime;
		private bool isShowRecText;
		
		public EveryplayGUI ()
		{
			// 이때 인스턴스 만드는 것이 아니고...일단 Observer등록을 하고
			// UIRoot추가해야 합니다.
			// UICHild추가시 초기화 하도록 하겠습니다.
		}
		public void OnAttach ()
		{
			sc = Up.Singleton<UIRoot>.Instance.Scale;
			absHeight = Up.Singleton<GameMain>.Instance.IsLandscape() ? Screen.height : Screen.width;
			
			btRec = new UIButton();
			btRec.Create("UI/movie_01", "UI/movie_02");
			Up.Singleton<UIRoot>.Instance.AddChild(btRec, -102); // 음수는 왼쪽아래 = ingame ui의 왼쪽아래
			btRec.SetShow(false);
			
			btShare = new UIButton();
			btShare.Create("UI/record_01", "UI/record_02");
			Up.Singleton<UIRoot>.Instance.AddChild(btShare, +102); // 양수는 오른쪽아래
			btShare.SetShow(false);
			
			SetRect();
			SetButtonPosition();
			
			// Observer
			Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.GAME_START, OnGameStart);
			Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.GAME_OVER, OnGameOver);
            Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHARACTER_DIE, OnCharacterDie);
			Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
			Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
		}

		public void OnDettach()
        {
            // Leaves early when the event singleton reports no instance, so a late detach does not
            // touch it.
            if (!Up.Singleton<Up.Event>.CheckInstance())
            {
                return;
            }
            Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.GAME_START, OnGameStart);
            Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.GAME_OVER, OnGameOver);
            Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHARACTER_DIE, OnCharacterDie);
			Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
			Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
		}
		protected void SetRect ()
		{
			// 왼쪽 녹화중
			rcRec = new Rect(0, Up.Singleton<UIRoot>.Instance.Scale * 2f, Screen.width, Screen.height * 0.3f);
		}
		protected void SetButtonPosition ()
		{
			// RecX
			btRec.SetPosition(Up.Singleton<UIRoot>.Instance.Scale * 10f, Screen.height - (btRec.Height*2.4f));
			// Share
			btShare.SetRect(btRec.GetRect());
			btShare.PoppingOnce(1.05f);
			// Share은 처음에는 보였다가, ingame이되면서 사라지도록 한다. 일종의 inGameAnimation
		}
		public void SetShow (bool b)
		{
			bShow = b;
			btRec.SetShow(b);
			btShare.SetShow(b);
		}
		public void SetScale (float sc)
		{
		}
		public bool IsShow ()
		{
			return bShow;
		}
		public bool UpdateGUI (bool keyHold)
		{
			if (!isRecording)
				return keyHold;

			// Trace: flipTime starts at 0, so the first recording frame shows the label until
			// now+0.8s, then hides it for 0.2s, giving a one-second blink cycle.
			if (flipTime < Time.time) {
				if (isShowRecText) {
					isShowRecText = false;
					flipTime = Time.time + 0.2f;
				} else {
					isShowRecText = true;
					flipTime = Time.time + 0.8f;
				}
			}
			
			return keyHold;
		}
		
		public void OnGameStart ()
		{
			if( btShare.IsShow() ) btShare.FadeOut(0.2f);
        }
		public void OnGameOver ()
		{
			if( isRecording ) {
				// 게임 오버되면 모든 녹화정지~ 시킨다
				isRecording = false;
				// The share button appears only when a game ends with the flag set, that is, after
				// the record button was clicked.
				btShare.FadeIn(0.2f);
			}
		}
        public void OnCharacterDie()
        {
			if (btRec.IsShow())
				btRec.FadeOut(0.2f);
        }
		public void OnChangeScreenRatio ()
		{
			absHeight = Up.Singleton<GameMain>.Instance.IsLandscape() ? Screen.height : Screen.width;
			SetRect();
			SetButtonPosition();
		}
		
		public void OnButtonClicked (params object[] param)
		{
			// Expects param[0] to be a UIButton; any other type makes the cast throw, and an empty
			// array throws on the index.
			UIButton bt = (UIButton)param[0];
			
			if( bt == btRec ) {
				isRecording = true;
				btRec.FadeOut(0.2f);
			}
			else if (bt == btShare) {
			}
		}
		
		public void DrawGUI ()
		{
			// Hiding through SetShow(false) also hides the REC label.
			if (!bShow)
				return;
			
			if (isRecording) {
				if (isShowRecText) {
					GUI.Label(rcRec, Up.Singleton<StringTable>.Instance.GetValue(StringKey.INGAME_REC), Up.Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REC));
				}
			}
		}
	}
}
