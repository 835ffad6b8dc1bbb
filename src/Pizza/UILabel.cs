/*
 * Draws a text label in a given style at a rectangle set by SetRect, with the same pop, slide and
 * fade animations as the button but with no input. UIRoot calls UpdateGUI each frame to advance
 * them, and DrawGUI draws at rc, popRc or curSlidePos depending on the state. Create stores the
 * text and style and shows the label; FadeIn does not show it, so a hidden label must be shown
 * with SetShow or SlideShow before a fade-in can appear.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class UILabel : UIChild {

		public enum State {
			NORMAL,
			DISABLE,
			POPPING,
			SLIDE_HIDE,
			SLIDE_SHOW,
		}

		/// <summary>
		/// DISABLE is set when a slide-out finishes and draws the text through a disabled GUI.
		/// </summary>
		private State			curState = State.NORMAL;

		private Rect			rc = new Rect();
		private Rect			popRc = new Rect();
		private Vector2			hidePos = Vector2.zero;
		private Vector2			curSlidePos = Vector2.zero;
		private float			popScale = 1.0f;
		private float			popScaleGoal = 1.0f;
		private bool			isPopUp = true;

		private float			fadeTime = 0;
		private float			fadeAccTime = 0;
		private float			fadeAlpha = 0;
		private float			scale = 0;

		private bool			bShow = false;

		private TextAnchor			labelAnchor = TextAnchor.MiddleCenter;
		private string				label = string.Empty;
		private GUIStyle			labelStyle = null;
		private Rect				rcLabel = new Rect();

		private Fader.FadeState		fadeState = Fader.FadeState.FADE_STATE_NOTHING;

		public State CurState {
			get {
				return curState;
			}
			set {
				curState = value;
			}
		}

		public void SetShow(bool b) {
			bShow = b;
		}
        public void SetScale(float sc)
        {
            scale = sc;
        }
		public bool IsShow() {
			return bShow;
		}
		public void SetRect(Rect r) {
			rc = r;
		}
		public Rect GetRect() {
			return rc;
		}
		public void SetHidePosition(int x, int y) {
			hidePos.Set(x, y);
		}
		
		public virtual void Create(string labelText, GUIStyle st) {
			SetLabel(labelText, st);
			SetShow(true);
		}

		/// <summary>
		/// The pulse repeats until another state is set, because nothing here moves POPPING back to
		/// NORMAL.
		/// </summary>
		public virtual void PoppingOnce(float scale) {
			CurState = State.POPPING;
			popScaleGoal = scale;
			isPopUp = true;
		}
		public virtual void SlideHide() {
			CurState = State.SLIDE_HIDE;
			curSlidePos.Set(rc.x, rc.y);
		}
		/// <summary>
		/// The text starts at hidePos and slides toward the position in rc.
		/// </summary>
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
		/// The style is stored as given, with no fallback when it is null.
		/// </summary>
		public virtual void SetLabel(string txt, GUIStyle st) {
			label = txt;
			labelStyle = st;
		}
		public string GetLabel() {
			return label;
		}
		
		public virtual void FadeIn(float t) {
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
			// A hidden label hands keyHold through unchanged.
			if (!IsShow()) return keyHold;
			
			switch (CurState) {
			case State.POPPING:
				if (isPopUp) {
					// The factor deltaTime*16 makes label pulses twice as fast as the button's.
					popScale = Mathf.Lerp(popScale, popScaleGoal, Time.deltaTime * 16.0f);
					if (popScale >= popScaleGoal - Util.EPSILON) {
						isPopUp = false;
					}
				}
				else {
					popScale = Mathf.Lerp(popScale, 1.0f, Time.deltaTime * 16.0f);
					if (popScale <= 1.0f + Util.EPSILON) {
						isPopUp = true;
					}//if (popScale 
				}
				int w = (int)(rc.width * popScale);
				int h = (int)(rc.height * popScale);
				// Centers the grown rectangle on rc, e.g. width 100 at popScale 1.2 gives w 120
				// and x moved left by 10.
				popRc = new Rect(rc.x - (w - rc.width) * 0.5f, rc.y - (h - rc.height) * 0.5f, w, h);
				break;
			case State.SLIDE_HIDE:
				// Eases toward hidePos by deltaTime*5 per frame; on arrival the label is hidden
				// and left in DISABLE.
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
			
			switch (fadeState ) {
			case Fader.FadeState.FADE_STATE_FADEIN:
				// The clamped lerp holds the alpha at 1 once elapsed time passes fadeTime, which
				// ends the fade-in.
				fadeAlpha = Mathf.Lerp(0f, 1f, fadeAccTime / fadeTime);
				if (Util.Same(fadeAlpha, 1)) {
					fadeState =  Fader.FadeState.FADE_STATE_NOTHING;
				}
				break;
			case Fader.FadeState.FADE_STATE_FADEOUT:
				fadeAlpha = Mathf.Lerp(1, 0, fadeAccTime / fadeTime);
				if (Util.Same(fadeAlpha, 0)) {
					fadeState = Fader.FadeState.FADE_STATE_NOTHING;
					// A finished fade-out hides the label.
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
				// The alpha only applies while fading in or out.
				GUI.color = new Color(old.r, old.g, old.b, fadeAlpha);
			}

			switch (curState) {
			case State.NORMAL:
				GUI.Label(rc, label, labelStyle);
				break;
			case State.DISABLE:
				GUI.enabled = false;
				GUI.Label(rc, label, labelStyle);
				GUI.enabled = true;
				break;
			case State.POPPING:
				GUI.Label(popRc, label, labelStyle);
				break;
			case State.SLIDE_HIDE:
			case State.SLIDE_SHOW:
				GUI.Label(new Rect(curSlidePos.x, curSlidePos.y, 
				                   rc.width, rc.height), 
				                   label, labelStyle);
				break;
			}

			// GUI.color is shared across OnGUI, so the caller's colour is put back.
			GUI.color = old;
		}
	}
}
