/*
 * Draws one texture through immediate-mode GUI and animates it with a pop (grow, then shrink
 * back), a slide to or from a hide position, and an alpha fade. Create loads the texture and must
 * run before Width, Height or SetPosition, which read the texture's size. The trigger methods only
 * set state. UpdateGUI advances the animations each GUI frame and DrawGUI paints the result, so
 * both must be called for a trigger to show. The pop or slide state and the fade are tracked
 * separately, so a fade can overlap either.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    public class UITexture : UIChild
    {
        public enum State
        {
            NORMAL, POPPING, SLIDE_HIDE, SLIDE_SHOW
        }

        Texture2D normImg;
        Rect rc = new Rect();
        Rect popRc = new Rect();
        Vector2 hidePos = Vector2.zero;
        Vector2 curSlidePos = Vector2.zero;

        State curState;
        public State CurState
        {
            get { return curState; }
            set { curState = value; }
        }

        float popScale = 1f;
        float popScaleGoal = 1f;

        float scale = 1;

        bool isPopUp = true;

        public int Width
        {
            get
            {
                // Texture pixels times the UI root scale times this widget's scale, truncated: a
                // 200-pixel texture at root 1.5 and scale 0.5 gives 150.
                return (int)(normImg.width * UIRoot.Instance.Scale * scale);
            }
        }

        public int Height
        {
            get
            {
                return (int)(normImg.height * UIRoot.Instance.Scale * scale);
            }
        }

        Fader.FadeState fadeState = Fader.FadeState.FADE_STATE_NOTHING;
        float fadeTime;
        float fadeAccTime;
        float fadeAlpha;

        bool bShow;

        public void SetShow(bool b)
        {
            bShow = b;
        }

        public bool IsShow()
        {
            return bShow;
        }

        public void SetScale(float sc)
        {
            scale = sc;
        }

        public void SetPosition(int x, int y)
        {
            // Width and Height are read now, so a later SetScale does not resize rc until
            // SetPosition runs again.
            rc.x = x;
            rc.y = y;
            rc.width = Width;
            rc.height = Height;
        }

        public void SetPosition(float x, float y)
        {
            SetPosition((int)x, (int)y);
        }

        public Rect GetRect()
        {
            return rc;
        }

        public void SetRect(Rect r)
        {
            rc = r;
        }

        public void SetHidePosition(int x, int y)
        {
            hidePos.Set(x, y);
        }

        public virtual void Create(string normalImagePath)
        {
            normImg = Singleton<Resource>.Instance.Load<Texture2D>(normalImagePath);
            if (normImg == null)
            {
                Debug.Log("normalImagePath=" + normalImagePath);
            }
            SetShow(true);
        }

        /// <summary>
        /// popScale keeps its last value, so a new pop starts from wherever the previous one
        /// stopped, normally just above 1.
        /// </summary>
        public virtual void PoppingOnce(float scale)
        {
            CurState = State.POPPING;
            popScaleGoal = scale;
            isPopUp = true;
        }

        public virtual void SlideHide()
        {
            CurState = State.SLIDE_HIDE;
            curSlidePos.Set(rc.x, rc.y);
        }

        /// <summary>
        /// The widget starts at hidePos and is shown at once, because UpdateGUI skips hidden
        /// widgets; it then moves back toward rc's corner.
        /// </summary>
        public virtual void SlideShow()
        {
            CurState = State.SLIDE_SHOW;
            curSlidePos.Set(hidePos.x, hidePos.y);
            SetShow(true);
        }

        public virtual void OnAttach()
        {

        }

        public virtual void OnDettach()
        {
            
        }

        /// <summary>
        /// Alpha starts at 0 and reaches 1 after t seconds of unscaled time. The widget is shown
        /// first because hidden widgets are neither updated nor drawn.
        /// </summary>
        public virtual void FadeIn(float t)
        {
            SetShow(true);
            fadeAlpha = 0;
            fadeTime = t;
            fadeAccTime = 0f;
            fadeState = Fader.FadeState.FADE_STATE_FADEIN;
        }

        public virtual void FadeOut(float t)
        {
            fadeAlpha = 1;
            fadeTime = t;
            fadeAccTime = 0f;
            fadeState = Fader.FadeState.FADE_STATE_FADEOUT;
        }

        public virtual bool UpdateGUI(bool keyHold)
        {
            // Hidden widgets return false whatever keyHold was; shown ones pass keyHold back
            // unchanged.
            if (!IsShow()) return false;

            switch (CurState)
            {
                case State.POPPING:
                    if (isPopUp)
                    {
                        // Each frame closes deltaTime*8 of the remaining gap, about 13% at 60 fps,
                        // so growth eases out. A goal at or below the current scale ends the grow
                        // phase on the first frame.
                        popScale = Mathf.Lerp(popScale, popScaleGoal, Time.deltaTime * 8f);
                        if (popScale >= popScaleGoal - Util.EPSILON) isPopUp = false;
                    }
                    else
                    {
                        popScale = Mathf.Lerp(popScale, 1f, Time.deltaTime * 8f);
                        if (popScale <= 1f + Util.EPSILON)
                        {
                            isPopUp = true;
                            CurState = State.NORMAL;
                        }
                    }
                    int popWidth = (int)(rc.width * popScale);
                    int popHeight = (int)(rc.height * popScale);

                    // Keeps the pop centred on rc: a 100x50 rect at (10,20) with popScale 1.2
                    // becomes 120x60 at (0,15).
                    popRc = new Rect(rc.x - (popWidth - rc.width) * 0.5f, rc.y - (popHeight - rc.height) * 0.5f, popWidth, popHeight);
                    break;
                case State.SLIDE_HIDE:
                    curSlidePos = Vector2.Lerp(curSlidePos, hidePos, Time.deltaTime * 10f);
                    // Arrival hides the widget but leaves the state at SLIDE_HIDE; SlideShow
                    // resets both.
                    if (Util.Similar(curSlidePos, hidePos, 1))
                    {
                        SetShow(false);
                    }
                    break;
                case State.SLIDE_SHOW:
                    Vector2 goal = new Vector2(rc.x, rc.y);
                    curSlidePos = Vector2.Lerp(curSlidePos, goal, Time.deltaTime * 10f);
                    // Inside the tolerance the state becomes NORMAL, which draws at rc, so the
                    // last small gap closes in a single frame.
                    if (Util.Similar(curSlidePos, goal, 1))
                    {
                        CurState = State.NORMAL;
                    }
                    break;
            }

            switch (fadeState)
            {
                case Fader.FadeState.FADE_STATE_FADEIN:
                    // Mathf.Lerp clamps its fraction to [0,1], so alpha reaches 1 once fadeAccTime
                    // reaches fadeTime, and then the Util.Same check can end the fade.
                    fadeAlpha = Mathf.Lerp(0f, 1f, fadeAccTime / fadeTime);
                    if (Util.Same(fadeAlpha, 1f))
                    {
                        fadeState = Fader.FadeState.FADE_STATE_NOTHING;
                    }
                    break;
                case Fader.FadeState.FADE_STATE_FADEOUT:
                    fadeAlpha = Mathf.Lerp(1f, 0f, fadeAccTime / fadeTime);
                    if (Util.Same(fadeAlpha, 0f))
                    {
                        fadeState = Fader.FadeState.FADE_STATE_NOTHING;
                        SetShow(false);
                    }
                    break;
            }

            // Time is added after alpha is computed, so the first frame uses the start alpha.
            // Unscaled time keeps fades running when Time.timeScale is 0.
            fadeAccTime += Time.unscaledDeltaTime;

            return keyHold;
        }

        public virtual void DrawGUI()
        {
            if (!IsShow()) return;

            // Alpha is applied only in FADEIN or FADEOUT. The previous GUI colour is restored
            // after drawing so other widgets are not tinted.
            Color oldColor = UnityEngine.GUI.color;
            if (fadeState == Fader.FadeState.FADE_STATE_FADEIN || fadeState == Fader.FadeState.FADE_STATE_FADEOUT)
            {
                UnityEngine.GUI.color = new Color(oldColor.r, oldColor.g, oldColor.b, fadeAlpha);
            }

            switch (curState)
            {
                case State.NORMAL:
                    UnityEngine.GUI.DrawTexture(rc, normImg);
                    break;
                case State.POPPING:
                    UnityEngine.GUI.DrawTexture(popRc, normImg);
                    break;
                case State.SLIDE_HIDE:
                case State.SLIDE_SHOW:
                    UnityEngine.GUI.DrawTexture(new Rect(curSlidePos.x, curSlidePos.y, rc.width, rc.height), normImg);
                    break;
            }

            UnityEngine.GUI.color = oldColor;
        }
    }
}
