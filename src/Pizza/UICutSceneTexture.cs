/*
 * Shows a single cut-scene image that can fade, pulse once or slide in from the left, pause and
 * slide out to the right. UIRoot updates it through UpdateGUI and draws it through DrawGUI; it
 * reads no input and hands keyHold back unchanged. SetImage loads the texture, and Width and
 * Height depend on it, so Create or SetImage must come before positioning or sliding. The slide
 * states rewrite rc every frame, so after a slide rc holds the last slide position rather than the
 * value given to SetPosition or SetRect.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class UICutSceneTexture : UIChild {
		
		public enum State {
			NORMAL,
			POPPING,
			SLIDE_HIDE,
			SLIDE_SHOW,
		}
		
		private Texture2D		normImg = null;
		
		private State			curState = State.NORMAL;
		
		private Rect			rc = new Rect();
		private Rect			popRc = new Rect();
		private Vector2			hidePos = Vector2.zero;
		private Vector2			curSlidePos = Vector2.zero;
		private float			popScale = 1.0f;
		private float			popScaleGoal = 1.0f;
		private bool			isPopUp = true;
		
		private float			scale = 1.0f;
		
		private float			fadeTime = 0;
		private float			fadeAccTime = 0;
		private float			fadeAlpha = 0;
		
		private bool			bShow = false;

		/// <summary>
		/// Time.time when the current slide phase began, used as the one-second hold timer in
		/// SLIDE_SHOW and as the elapsed-time base in SLIDE_HIDE.
		/// </summary>
		private float			slideTime = 0;
		/// <summary>
		/// Left edge of the image while sliding in; it starts at -Width, just off the left of the
		/// screen.
		/// </summary>
		private float			slideX = 0;
		
		private Fader.FadeState		fadeState = Fader.FadeState.FADE_STATE_NOTHING;
		
		public State CurState {
			get {
				return curState;
			}
			set {
				curState = value;
			}
		}
		
		/// <summary>
		/// Texture size times the screen scale times this image's scale; it needs normImg loaded.
		/// </summary>
		public int Width {
			get {
				return (int)(normImg.width * Singleton<UIRoot>.Instance.Scale * scale);
			}
		}
		
		public int Height {
			get {
				return (int)(normImg.height * Singleton<UIRoot>.Instance.Scale * scale);
			}
		}
		
		
		public void SetShow(bool b) {
			bShow = b;
		}
		public bool IsShow() {
			return bShow;
		}
		public void SetScale(float sc) {
			scale = sc;
		}
		
		/// <summary>
		/// Size comes from the current scale, so SetScale must come before this.
		/// </summary>
		public void SetPosition(int x, int y) {
			rc.x = x;
			rc.y = y;
			rc.width = Width;
			rc.height = Height;
		}
		public void SetPosition(float x, float y) {
			SetPosition((int)x, (int)y);
		}
		public Rect GetRect() {
			return rc;
		}
		public void SetRect(Rect r) {
			rc = r;
		}
		public void SetHidePosition(int x, int y) {
			hidePos.Set(x, y);
		}
		
		public virtual void Create(string normalImagePath) {
			SetImage(normalImagePath);
			SetShow(true);
		}
		
		public virtual void SetImage(string path) {
			if (normImg != null) {
				normImg = null;
			}

			normImg = Talmeria.Up.Resource.Instance.Load<Texture2D>(path);
			if (normImg == null)
				Debug.Log("normalImagePath=" + path);
		}
		


		/// <summary>
		/// Unlike the button, this pulses once: after growing to the goal and shrinking back to 1
		/// it returns to NORMAL.
		/// </summary>
		public virtual void PoppingOnce(float scale) {
			CurState = State.POPPING;
			popScaleGoal = scale;
			isPopUp = true;
		}
		public virtual void SlideHide() {
			CurState = State.SLIDE_HIDE;
			curSlidePos.Set(rc.x, rc.y);
			slideTime = Time.time;
		}
		/// <summary>
		/// The image is made visible here and starts off screen to the left.
		/// </summary>
		public virtual void SlideShow() {
			CurState = State.SLIDE_SHOW;
			slideTime = Time.time;

			slideX = -Width;
			SetShow(true);
		}
		
		public virtual void OnAttach() {
		}
		public virtual void OnDettach() {
		}
		
		public virtual void FadeIn(float t) {
			SetShow(true);

			fadeAlpha = 0;
			fadeTime = t;
			fadeAccTime = 0;
			fadeState = Fader.FadeState.FADE_STATE_FADEIN;
		}
		
		public virtual void FadeOut(float t) {
			fadeAlpha = 1.0f;
			fadeTime = t;
			fadeAccTime = 0;
			fadeState = Fader.FadeState.FADE_STATE_FADEOUT;
		}
		
		public virtual bool UpdateGUI(bool keyHold) {
			if (!IsShow()) return false;
			
			switch (CurState) {
			case State.POPPING:
				if (isPopUp) {
					popScale = Mathf.Lerp(popScale, popScaleGoal, Time.deltaTime * 8.0f);
					if (popScale >= popScaleGoal - Talmeria.Up.Util.EPSILON) {
						isPopUp = false;
					}
				}
				else {
					popScale = Mathf.Lerp(popScale, 1.0f, Time.deltaTime * 8.0f);
					if (popScale <= 1.0f + Talmeria.Up.Util.EPSILON) {
						isPopUp = true;
						CurState = State.NORMAL;
					}//if (popScale 
				}
				int w = (int)(rc.width * popScale);
				int h = (int)(rc.height * popScale);
				popRc = new Rect(rc.x - (w - rc.width) * 0.5f, rc.y - (h - rc.height) * 0.5f, w, h);
				break;
			case State.SLIDE_HIDE:
			// x starts at the centered position and moves right by six screen widths per second;
			// the top edge sits at mid-screen height.
			rc = new Rect(Screen.width * 0.5f - Width * 0.5f + (Time.time - slideTime) * Screen.width * 6f
                , Screen.height * 0.5f, Width, Height);
				// With a 1000 px screen and Width 200 the image starts at x 400 and passes 1000
				// after 0.1 s, then is hidden.
				if (rc.x > Screen.width) {
				SetShow(false);
			}
				break;
			case State.SLIDE_SHOW:
				// Moves right six screen widths per second and stops at the centered x, e.g. from
				// -200 to 400 in 0.1 s on a 1000 px screen.
				slideX = Mathf.Min(slideX + Screen.width * Time.deltaTime * 6, Screen.width * 0.5f - Width * 0.5f);
				rc = new Rect(slideX, Screen.height * 0.5f, Width, Height);
				// One second after SlideShow the image starts sliding out on its own, with the
				// timer restarted for SLIDE_HIDE.
				if (slideTime + 1.0f < Time.time) {
					CurState = State.SLIDE_HIDE;
					slideTime = Time.time;
				}
				break;
			}

			switch (fadeState ) {
			case Fader.FadeState.FADE_STATE_FADEIN:
				// Mathf.Lerp clamps the factor to 0..1, so the alpha stops at 1 once the elapsed
				// time passes fadeTime.
				fadeAlpha = Mathf.Lerp(0f, 1f, fadeAccTime / fadeTime);
				if (Util.Same(fadeAlpha, 1)) {
					fadeState =  Fader.FadeState.FADE_STATE_NOTHING;
				}
				break;
			case Fader.FadeState.FADE_STATE_FADEOUT:
				fadeAlpha = Mathf.Lerp(1, 0, fadeAccTime / fadeTime);
				if (Util.Same(fadeAlpha, 0)) {
					fadeState = Fader.FadeState.FADE_STATE_NOTHING;
					SetShow(false);
				}
				break;
			}
			// Unscaled time keeps fades running while Time.timeScale is 0.
			fadeAccTime += Time.unscaledDeltaTime;
			
			return keyHold;
		}
		
		public virtual void DrawGUI() {
			if (!IsShow()) return;
			
			Color old = GUI.color;
			if (fadeState == Fader.FadeState.FADE_STATE_FADEIN
				|| fadeState == Fader.FadeState.FADE_STATE_FADEOUT ){
				// Fade alpha only applies while fading in or out.
				GUI.color = new Color(old.r, old.g, old.b, fadeAlpha);
			}
			// Every state but POPPING draws at rc, which the slide states move each frame.
			switch (curState) {
			case State.NORMAL:
            case State.SLIDE_HIDE:
            case State.SLIDE_SHOW:
				GUI.DrawTexture(rc, normImg);
				break;
			case State.POPPING:
				GUI.DrawTexture(popRc, normImg);
				break;
			}

			GUI.color = old;
		}
	}
}
