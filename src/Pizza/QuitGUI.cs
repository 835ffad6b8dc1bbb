/*
 * A quit-confirmation dialog. OnAttach builds a message label and No/Yes buttons under the UI
 * root, lays them out for the current orientation, hides them and subscribes to button-click,
 * screen-ratio and language events, which OnDettach undoes. FadeIn shows the controls and
 * UpdateGUI raises a background alpha each frame; FadeOut reverses this, and UpdateGUI hides
 * everything once alpha reaches 0. DrawGUI tints a full-screen texture with that alpha. No or
 * Escape restores Time.timeScale from reforeTimeScale and unlocks PauseMgr, while Yes calls
 * Application.Quit.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class QuitGUI : UIChild
	{
		public enum State
		{
			INTRO = 0,
			CI,
			BI,
			OVERLAP
		}
		public State CurState{get; set;}
		
		protected GUIStyle verStyle = new GUIStyle();
		
		protected UILabel lbMessage = null;
		
		protected UIButton btNo = null;
		protected UIButton btYes = null;
		
		/// <summary>
		/// Background opacity: it rises to a cap of 0.9 while fading in and falls from 1 to 0 while
		/// fading out.
		/// </summary>
		protected float alpha = 1.0f;
		
		protected Texture2D bg = null;
		
		protected float opScale = 0.8f;
		protected bool isShow = true;
		
		protected AudioClip clipButton = null;
		
		protected bool isFadeIn = false;
		
		/// <summary>
		/// Written back to Time.timeScale on No or Escape, so it must be set before the dialog
		/// opens; at its default of 0, closing would leave scaled time frozen.
		/// </summary>
		public float reforeTimeScale = 0.0f;
		
		//check overlap 
		public bool IsOverlapDone{
			// Alpha starts at 1, so this stays false until a fade-out has run down to about zero.
			get{
				if(alpha <= 0.001f){
					return true;
				}
				return false;
			}
		}
		
		public void OnAttach(){
			clipButton = Singleton<Resource>.Instance.Load<AudioClip>("SFX/chick");
			
			//message
			lbMessage = new UILabel();
			lbMessage.Create(Singleton<StringTable>.Instance.GetValue(StringKey.ARE_YOU_SURE), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.NORMAL_TEXT));
			Singleton<UIRoot>.Instance.AddChild(lbMessage, 201);
			
			//button no
			btNo = new UIButton();
			btNo.Create("UI/Cancel_01", "UI/Cancel_02");
			btNo.SetScale(opScale);
			Singleton<UIRoot>.Instance.AddChild(btNo, 201);
			
			//button yes
			btYes = new UIButton();
			btYes.Create("UI/Check_01", "UI/Check_02");
			btYes.SetScale(opScale);
			Singleton<UIRoot>.Instance.AddChild(btYes, 201);
			
			verStyle.fontSize = (int)(Singleton<UIRoot>.Instance.Scale * 9.0f);
			verStyle.alignment = TextAnchor.LowerRight;
			
			bg = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_color");
			
			SetButtonLabel();
			SetButtonPosition();
			
			//off
			SetShow(false);
			
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
			Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.LANGUAGE_CHANGED, OnLanguageChanged);
		}
		
		public void OnDettach(){
			Singleton<UIRoot>.Instance.DeleteChild(lbMessage);
			Singleton<UIRoot>.Instance.DeleteChild(btNo);
			Singleton<UIRoot>.Instance.DeleteChild(btYes);

			// When the event singleton reports no instance, unsubscribing is skipped.
			if(!Singleton<Talmeria.Up.Event>.CheckInstance()){
				return;
			}

			Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
			Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
			Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.LANGUAGE_CHANGED, OnLanguageChanged);
		}
		
		protected void SetButtonPosition(){
			if(Singleton<GameMain>.Instance.IsLandscape()){
				SetButtonPositionWide();
			}else{
				SetButtonPositionPortrait();
			}
		}
		
		/// <summary>
		/// The label is 40% of the screen wide and sits two button heights above centre. With a
		/// 1000 px screen and 100 px buttons, No lands at x = 500 - 50 - 100 = 350 and Yes at 550.
		/// </summary>
		protected void SetButtonPositionWide(){
			SetButtonScale(0.8f);
			
			//lb message
			lbMessage.SetRect(new Rect(Screen.width * 0.5f - Screen.width * 0.4f * 0.5f,
				Screen.height * 0.5f - btYes.Height * 2,
				Screen.width * 0.4f,
				btYes.Height));
			
			//btNo
			btNo.SetPosition(Screen.width * 0.5f - (btNo.Width * 0.5f) - btNo.Width, Screen.height * 0.5f);
			
			//btYes
			btYes.SetPosition(Screen.width * 0.5f - (btYes.Width * 0.5f) + btYes.Width, Screen.height * 0.5f);
		}
		
		/// <summary>
		/// Same layout as the wide one, but with a 70% wide label and a button scale of 0.9.
		/// </summary>
		protected void SetButtonPositionPortrait(){
			SetButtonScale(0.9f);
			
			//lb message
			lbMessage.SetRect(new Rect(Screen.width * 0.5f - Screen.width * 0.7f * 0.5f,
				Screen.height * 0.5f - btYes.Height * 2,
				Screen.width * 0.7f,
				btYes.Height));
				
			//btNo
			btNo.SetPosition(Screen.width * 0.5f - (btNo.Width * 0.5f) - btNo.Width, Screen.height * 0.5f);
			
			//btYes
			btYes.SetPosition(Screen.width * 0.5f - (btYes.Width * 0.5f) + btYes.Width, Screen.height * 0.5f);
		}

		protected void SetButtonScale(float opScale){
			// The parameter hides the field, so `this` is needed to store the new scale.
			this.opScale = opScale;
			
			btNo.SetScale(opScale);
			btYes.SetScale(opScale);
		}
		
		protected void SetButtonLabel(){
			//message
			lbMessage.SetLabel(Singleton<StringTable>.Instance.GetValue(StringKey.ARE_YOU_SURE), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.NORMAL_TEXT));

			//no
			btNo.SetLabel(TextAnchor.LowerCenter, StringTable.Get(StringKey.NO), null);
			
			//yes
			btYes.SetLabel(TextAnchor.LowerCenter, StringTable.Get(StringKey.YES), null);
		}
		
		public void SetShow(bool b){
			isShow = b;
			
			lbMessage.SetShow(b);
			btNo.SetShow(b);
			btYes.SetShow(b);
		}
		
		public void SetScale(float sc){
			
		}
		
		public bool IsShow(){
			return isShow;
		}
		
		public void FadeIn(){
			isFadeIn = true;
			alpha = 0;
			
			// Labels are refreshed here so a language change made while hidden appears on open.
			SetButtonLabel();
			
			SetShow(true);

			lbMessage.FadeIn(0.35f);
			btNo.FadeIn(0.35f);
			btYes.FadeIn(0.35f);
		}

		public void FadeOut(){
			// Without a prior FadeIn nothing happens, so the alpha is not reset to 1.
			if(isFadeIn == false){
				return;
			}
			
			isFadeIn = false;
			// Starts from 1 rather than the 0.9 cap, so a fade-out lasts about 0.83 s.
			alpha = 1;

			lbMessage.FadeOut(0.35f);
			btNo.FadeOut(0.35f);
			btYes.FadeOut(0.35f);
		}

		public void OnButtonClicked(object[] param){
			UIButton bt = (UIButton)param[0];
			
			Singleton<Talmeria.Up.Sound>.Instance.PlayOnce(clipButton, 1.0f);
			
			//click no (restore the time scale from before)
			if(bt == btNo){
				Time.timeScale = reforeTimeScale;
				
				FadeOut();

				Singleton<PauseMgr>.Instance.isLock = false;
			}else if(bt == btYes){
				Application.Quit();
			}
		}
		
		public void OnChangeScreenRatio(){
			SetButtonPosition();
		}
		
		public void OnLanguageChanged(object[] p){
			SetButtonLabel();
		}
		
		public bool UpdateGUI(bool keyHold){
			if(isFadeIn == true){
				// Unscaled time keeps the fade running while timeScale is 0; going from 0 to the
				// 0.9 cap takes 0.75 s.
				alpha += Time.unscaledDeltaTime * 1.2f;
				
				if(alpha > 0.9f){
					alpha = 0.9f;
				}
			}else{
				alpha -= Time.unscaledDeltaTime * 1.2f;
				
				if(alpha < 0){
					alpha = 0;
					
					// Once alpha reaches 0, the label and buttons are hidden as well.
					SetShow(false);
				}
			}

			//back key
			if(!keyHold){
				// While keyHold is true, Escape is ignored; otherwise it acts like the No button.
				if(Input.GetKeyDown(KeyCode.Escape)){
					Time.timeScale = reforeTimeScale;
					
					FadeOut();

					Singleton<PauseMgr>.Instance.isLock = false;
				}
			}
			return true;
		}
		
		public void DrawGUI(){
			if(isShow == false){
				return;
			}
			
			// GUI.color is saved and restored so the alpha tint doesn't carry over to later OnGUI
			// drawing.
			Color cur = GUI.color;
		
			GUI.color = new Color(1, 1, 1, alpha);
			//bg
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bg);
			
			GUI.color = cur;
		}
	}
}
