/*
 * Implements an immediate-mode GUI button that UIRoot updates each frame through UpdateGUI and
 * draws through DrawGUI from OnGUI. Create loads both textures and the click sound and shows the
 * button; SetScale, SetPosition and SetLabel then size and place it, and the label rectangles are
 * recomputed from rc. UpdateGUI advances the pop, slide and fade animations, turns a press inside
 * rc into ACTIVE and a release inside rc into a BUTTON_CLICKED event, and its return value says
 * whether the button holds the touch. DrawGUI only reads the state, rectangles and alpha that
 * UpdateGUI leaves behind.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class UIButton : UIChild {

		/// <summary>
		/// NORMAL and POPPING accept presses, ACTIVE lasts from mouse down to mouse up, DISABLE is
		/// set when a slide-out ends, and the two SLIDE states draw at curSlidePos instead of rc.
		/// </summary>
		public enum State {
			NORMAL,
			ACTIVE,
			DISABLE,
			POPPING,
			SLIDE_HIDE,
			SLIDE_SHOW,
		}

		private Texture2D		normImg = null;
		private Texture2D		activeImg = null;
		private AudioClip		chick = null;

		private State			curState = State.NORMAL;

		private Rect			rc = new Rect();
		private Rect			popRc = new Rect();
		private Vector2			hidePos = Vector2.zero;
		private Vector2			curSlidePos = Vector2.zero;
		private float			popScale = 1.0f;
		private float			popScaleGoal = 1.0f;
		/// <summary>
		/// True while popScale grows toward popScaleGoal, false while it shrinks back to 1.
		/// </summary>
		private bool			isPopUp = true;
		
		private float			scale = 1.0f;

		private float			fadeTime = 0;
		private float			fadeAccTime = 0;
		private float			fadeAlpha = 0;

		/// <summary>
		/// Pulses left for PoppingOnce: -1 pulses without end, and at 0 the next return to scale 1
		/// ends POPPING.
		/// </summary>
		private int				popCount = 0;

		private bool			bShow = false;

		private bool				isEnabled = true;

		private TextAnchor			labelAnchor = TextAnchor.MiddleCenter;
		private string				label = string.Empty;
		private GUIStyle			labelStyle = null;
		private Rect				rcLabel = new Rect();
		private Rect				rcLabelShadow = new Rect();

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
		/// Texture size times the screen scale times this button's scale, e.g. a 200 px texture at
		/// UIRoot.Scale 2 and scale 0.5 gives 200; normImg must be loaded by Create first.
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

		public void SetEnabled(bool b) {
			isEnabled = b;
		}
		public bool IsEnabled() {
			return isEnabled;
		}

		/// <summary>
		/// Size comes from the current scale, so SetScale must come before this for it to take
		/// effect; the label rectangles are moved along with rc.
		/// </summary>
		public void SetPosition(int x, int y) {
			rc.x = x;
			rc.y = y;
			rc.width = Width;
			rc.height = Height;
			SetLabelPos();

		}
		public void SetPosition(float x, float y) {
			SetPosition((int)x, (int)y);
		}
		public Rect GetRect() {
			return rc;
		}
		public void SetRect(Rect r) {
			rc = r;
			SetLabelPos();

		}
		public void SetHidePosition(int x, int y) {
			hidePos.Set(x, y);
		}

		public virtual void Create(string normalImagePath, string activeImagePath) {
			normImg = Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>(normalImagePath);
			activeImg = Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>(activeImagePath);
			if (normImg == null)
				Debug.Log("normalImagePath=" + normalImagePath);
			chick = Singleton<Talmeria.Up.Resource>.Instance.Load<AudioClip>("SFX/chick");

			SetShow(true);
		}


		/// <summary>
		/// With count 2 the counter goes 2 to 1 to 0 over two pulses, and a third pulse ends in
		/// NORMAL, so count N gives N+1 pulses.
		/// </summary>
		public virtual void PoppingOnce(float scale, int count = -1) {
			CurState = State.POPPING;
			popScaleGoal = scale;
			isPopUp = true;
			popCount = count;
		}
		public virtual void SlideHide() {
			CurState = State.SLIDE_HIDE;
			curSlidePos.Set(rc.x, rc.y);
		}
		public virtual void SlideShow() {
			CurState = State.SLIDE_SHOW;
			curSlidePos.Set(hidePos.x, hidePos.y);
			SetShow(true);
		}

		public virtual void OnAttach() {
		}
		public virtual void OnDettach() {
		}

		/// <summary>
		/// The position is worked out before the style is chosen; a null style falls back to the
		/// shared BUTTON_TEXT style.
		/// </summary>
		public virtual void SetLabel(TextAnchor anchor, string txt, GUIStyle st = null) {
			labelAnchor = anchor;
			label = txt;
			SetLabelPos();
			if (st == null) {
				labelStyle = Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT);
			}
			else
				labelStyle = st;
		}
		public string GetLabel() {
			return label;
		}
		protected virtual void SetLabelPos() {
			// Anchors outside the three rows below leave rcLabel at its previous value.
			switch (labelAnchor) {
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleRight:
				rcLabel.Set(rc.x, rc.y, rc.width, rc.height);
				break;
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerRight:
				// Lower anchors put the label one full rectangle plus a tenth below the button,
				// e.g. y 100 and height 50 gives label y 155.
				rcLabel.Set(rc.x, rc.y + rc.height * 1.1f, rc.width, rc.height);
				break;
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperRight:
				rcLabel.Set(rc.x, rc.y - rc.height * 1.1f, rc.width, rc.height);
				break;
			}
			// The shadow sits one screen-scale unit right of and below the label.
			rcLabelShadow = new Rect(rcLabel.x + Singleton<UIRoot>.Instance.Scale, rcLabel.y + Singleton<UIRoot>.Instance.Scale, 
			                         rcLabel.width, rcLabel.height);
		}

		public virtual void FadeIn(float t) {
			fadeAlpha = 0;
			fadeTime = t;
			fadeAccTime = 0;
			fadeState = Fader.FadeState.FADE_STATE_FADEIN;
			SetShow(true);
		}

		public virtual void FadeOut(float t) {
			fadeAlpha = 1.0f;
			fadeTime = t;
			fadeAccTime = 0;
			fadeState = Fader.FadeState.FADE_STATE_FADEOUT;
		}

		/// <summary>
		/// Returns false while hidden; otherwise it returns keyHold, turned true while this button
		/// is pressed or on the frame it is released.
		/// </summary>
		public virtual bool UpdateGUI(bool keyHold) {
			if (!IsShow()) return false;

			switch (CurState) {
			case State.POPPING:
				if (isPopUp) {
					// Lerping from the current value by deltaTime*8 eases the scale toward its
					// goal, fast at first and slowing near it.
					popScale = Mathf.Lerp(popScale, popScaleGoal, Time.deltaTime * 8.0f);
					if (popScale >= popScaleGoal - Util.EPSILON) {
						isPopUp = false;
					}
				}
				else {
					popScale = Mathf.Lerp(popScale, 1.0f, Time.deltaTime * 8.0f);
					if (popScale <= 1.0f + Util.EPSILON) {
						isPopUp = true;
						// Each return to scale 1 counts down a positive popCount; only when it is
						// already 0 does the button go back to NORMAL.
						if (popCount > 0) popCount--;
						else if (popCount == 0) {
							CurState = State.NORMAL;
						}
					}//if (popScale 
				}
				int w = (int)(rc.width * popScale);
				int h = (int)(rc.height * popScale);
				// Centers the grown rectangle on rc: width 100 at popScale 1.2 gives w 120 and x
				// moved left by 10.
				popRc = new Rect(rc.x - (w - rc.width) * 0.5f, rc.y - (h - rc.height) * 0.5f, w, h);
				break;
			case State.SLIDE_HIDE:
				// Slides from the position saved by SlideHide toward hidePos; on arrival the
				// button is hidden and left in DISABLE.
				curSlidePos = Vector2.Lerp(curSlidePos, hidePos, Time.deltaTime * 5.0f);
				if (Util.Similar(curSlidePos, hidePos, 1.0f)) {
					CurState = State.DISABLE;
					SetShow(false);
				}
				break;
			case State.SLIDE_SHOW:
				Vector2 endPos = new Vector2(rc.x, rc.y);
				curSlidePos = Vector2.Lerp(curSlidePos, endPos, Time.deltaTime * 5.0f);
				if (Util.Similar(curSlidePos, endPos, 1.0f)) {
					CurState = State.NORMAL;
				}
				break;
			}

			// A button fading in or fading out ignores taps.
			if (!keyHold && CurState != State.SLIDE_HIDE && CurState != State.SLIDE_SHOW
				&& fadeState != Fader.FadeState.FADE_STATE_FADEIN
				&& fadeState != Fader.FadeState.FADE_STATE_FADEOUT
				&& CurState != State.DISABLE && IsEnabled()) {
				// A press inside rc moves a NORMAL or POPPING button to ACTIVE and plays the click
				// sound.
				if (Input.GetMouseButtonDown(0)) {
					switch (CurState) {
					case State.NORMAL:
					case State.POPPING:
						if (rc.Contains(Singleton<Talmeria.Up.Touch>.Instance.CurrentState.pos)) {
							CurState = State.ACTIVE;
							Singleton<Talmeria.Up.Sound>.Instance.PlayOnce(chick);
						}
						break;
					case State.SLIDE_HIDE:
					case State.SLIDE_SHOW:
						if (new Rect(curSlidePos.x, curSlidePos.y, rc.width, rc.height).Contains(Singleton<Talmeria.Up.Touch>.Instance.CurrentState.pos)) {
							Singleton<Talmeria.Up.Sound>.Instance.PlayOnce(chick);
						}
						break;
					}//switch
				}//if (Input.GetMouseButtonDown(0)) {

				// Release always ends ACTIVE, but the click event is sent only if the touch is
				// still inside rc, so dragging off the button cancels it.
				if (Input.GetMouseButtonUp(0) && CurState == State.ACTIVE) {
					Singleton<UIRoot>.Instance.IsGameTouchBlock = false;
					Singleton<UIRoot>.Instance.CurBlockChild = null;
					CurState = State.NORMAL;
					if (rc.Contains(Singleton<Talmeria.Up.Touch>.Instance.CurrentState.pos)) {
						Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.BUTTON_CLICKED, this);
					}
					keyHold = true;
				}
				
				// While pressed, the button claims the touch so children updated after it see
				// keyHold true.
				if (CurState == State.ACTIVE) {
					keyHold = true;
				}

			}//if (!keyHold
			
			switch (fadeState ) {
			case Fader.FadeState.FADE_STATE_FADEIN:
				// Mathf.Lerp clamps its factor, so with t 0.5 the alpha is 0.5 after 0.25 s and
				// stays at 1 afterwards.
				fadeAlpha = Mathf.Lerp(0f, 1f, fadeAccTime / fadeTime);
				if (Util.Same(fadeAlpha, 1)) {
					fadeState =  Fader.FadeState.FADE_STATE_NOTHING;
				}
				break;
			case Fader.FadeState.FADE_STATE_FADEOUT:
				fadeAlpha = Mathf.Lerp(1, 0, fadeAccTime / fadeTime);
				if (Util.Same(fadeAlpha, 0)) {
					fadeState = Fader.FadeState.FADE_STATE_NOTHING;
					// A finished fade-out hides the button.
					SetShow(false);
				}
				break;
			}

			// Fades use unscaled time, so they run even when Time.timeScale is 0, while pop and
			// slide steps use scaled deltaTime; the step is added after the lerp, so the first
			// frame of a fade uses factor 0.
			fadeAccTime += Time.unscaledDeltaTime;
			return keyHold;
		}
		
		public virtual void DrawGUI() {
			if (!IsShow()) return;
			
			Color old = GUI.color;
			// The fade alpha is applied only while fading in or out, and disabled buttons are drawn
			// at half brightness.
			if (fadeState == Fader.FadeState.FADE_STATE_FADEIN
				|| fadeState == Fader.FadeState.FADE_STATE_FADEOUT ){
				if (IsEnabled()) GUI.color = new Color(old.r, old.g, old.b, fadeAlpha);
				else GUI.color = new Color(old.r * 0.5f, old.g * 0.5f, old.b * 0.5f, fadeAlpha);
			}
			else if (!IsEnabled()) {
				GUI.color = Color.gray;
			}

			// A disabled button draws the active texture through a disabled GUI, except while
			// sliding, where the normal texture follows curSlidePos.
			if (!isEnabled) {
				switch (curState) {
				case State.SLIDE_HIDE:
				case State.SLIDE_SHOW:
					GUI.DrawTexture(new Rect(curSlidePos.x, curSlidePos.y,
					                         rc.width, rc.height), normImg);
					break;
				default:
					GUI.enabled = false;
					GUI.DrawTexture(rc, activeImg);
					GUI.enabled = true;
					break;
				}//switch
			}
			else {
				switch (curState) {
				case State.NORMAL:
					GUI.DrawTexture(rc, normImg);
					break;
				case State.ACTIVE:
					GUI.DrawTexture(rc, activeImg);
					break;
				case State.DISABLE:
					GUI.enabled = false;
					GUI.DrawTexture(rc, activeImg);
					GUI.enabled = true;
					break;
				case State.POPPING:
					GUI.DrawTexture(popRc, normImg);
					break;
				case State.SLIDE_HIDE:
				case State.SLIDE_SHOW:
					GUI.DrawTexture(new Rect(curSlidePos.x, curSlidePos.y,
					                         rc.width, rc.height), normImg);
					break;
				}//switch
			}

			if (!string.IsNullOrEmpty(label)) {
				// While pressed, both label and shadow shift one more screen-scale unit down and
				// right to look pushed in.
				if (CurState == State.ACTIVE) {
					GUI.color = Color.black;
					GUI.Label(new Rect(rcLabelShadow.x + Singleton<UIRoot>.Instance.Scale, rcLabelShadow.y + Singleton<UIRoot>.Instance.Scale, rcLabelShadow.width, rcLabelShadow.height), 
					          label, labelStyle);

					GUI.color = Color.white;
					GUI.Label(new Rect(rcLabel.x + Singleton<UIRoot>.Instance.Scale, rcLabel.y + Singleton<UIRoot>.Instance.Scale, rcLabel.width, rcLabel.height), 
					          label, labelStyle);
				}
				else {
					GUI.color = Color.black;
					GUI.Label(rcLabelShadow, label, labelStyle);

					GUI.color = Color.white;
					GUI.Label(rcLabel, label, labelStyle);
				}
			}
			// GUI.color is shared by everything drawn later in OnGUI, so the caller's colour is
			// put back.
			GUI.color = old;
		}
	}
}
