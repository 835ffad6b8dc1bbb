/*
 * Draws the intro splash screen: a full-screen background, a centered logo and a smaller logo near
 * the bottom, all sized by UIRoot's scale. In BI the screen is drawn fully opaque. In OVERLAP,
 * UpdateGUI lowers the alpha each frame and DrawGUI tints the same three textures with it, until
 * IsOverlapDone reports the fade finished. OnAttach must load the textures before the first
 * DrawGUI.
 */
using Talmeria.Up;
using UnityEngine;

namespace Talmeria.Pizza
{
    public class IntroGUI : UIChild
    {
        public enum State
        {
            BI,
            OVERLAP
        }

        protected Texture2D ci;
        protected Texture2D bi;
        protected Texture2D bg;
        /// <summary>
        /// Starts fully opaque. Only UpdateGUI in OVERLAP lowers it, and it is clamped at zero.
        /// </summary>
        protected float alpha = 1f;

        public IntroGUI.State CurState
        {
            get;
            set;
        }

        public bool IsOverlapDone
        {
            get
            {
                // The clamp to zero in UpdateGUI guarantees this threshold is reached once the
                // fade runs.
                if (this.alpha <= 0.001f)
                {
                    return true;
                }
                return false;
            }
        }

        public void OnAttach()
        {
            ci = Singleton<Resource>.Instance.Load<Texture2D>("UI/CI_s");
            bi = Singleton<Resource>.Instance.Load<Texture2D>("UI/BI");
            bg = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_color");
        }

        public void OnDettach()
        {
        }

        public void SetShow(bool b)
        {
        }

        public void SetScale(float sc)
        {
        }

        public bool IsShow()
        {
            return true;
        }

        public bool UpdateGUI(bool keyHold)
        {
            if (this.CurState == IntroGUI.State.OVERLAP)
            {
                // Drops 0.8 per second, so a fade from 1 takes about 1.25 seconds whatever the
                // frame rate.
                this.alpha -= Time.deltaTime * 0.8f;
                if (this.alpha < 0f)
                {
                    this.alpha = 0f;
                }
            }
            // The key state passes through unchanged.
            return keyHold;
        }

        public void DrawGUI()
        {
            if (CurState == IntroGUI.State.BI)
            {
				GUI.DrawTexture(new Rect( 0, 0, Screen.width, Screen.height ), bg);

                // Centered at 80% of its scaled size: the offsets subtract half of the drawn width
                // and height from the screen center.
                GUI.DrawTexture(new Rect(Screen.width * 0.5f - bi.width * Singleton<UIRoot>.Instance.Scale * 0.5f*0.8f,
                                         Screen.height * 0.5f - (bi.height  * Singleton<UIRoot>.Instance.Scale * 0.5f)*0.8f,
                                         bi.width * Singleton<UIRoot>.Instance.Scale*0.8f,
                                         bi.height * Singleton<UIRoot>.Instance.Scale*0.8f), bi);
                // Drawn at half its scaled size, with its top at screen height minus the full
                // scaled height. For example, a 100-pixel texture at scale 1 is drawn 50 pixels
                // tall and leaves a 50-pixel gap below it.
                GUI.DrawTexture(new Rect(Screen.width * 0.5f - ci.width * Singleton<UIRoot>.Instance.Scale * 0.5f*0.5f,
                                         Screen.height - ci.height * Singleton<UIRoot>.Instance.Scale * 2f *0.5f,
                                         ci.width * Singleton<UIRoot>.Instance.Scale*0.5f,
                                         ci.height * Singleton<UIRoot>.Instance.Scale*0.5f), ci);
                
            }
            else if (CurState == IntroGUI.State.OVERLAP)
            {
                // GUI.color tints every later GUI draw. It is restored after the fade draws so
                // other UI stays opaque.
                Color prevColor = GUI.color;
                GUI.color = new Color( 1, 1, 1, alpha );
                GUI.DrawTexture(new Rect( 0, 0, Screen.width, Screen.height ), bg);
				GUI.DrawTexture(new Rect(Screen.width * 0.5f - bi.width * Singleton<UIRoot>.Instance.Scale * 0.5f*0.8f,
                                         Screen.height * 0.5f - (bi.height  * Singleton<UIRoot>.Instance.Scale * 0.5f)*0.8f,
                                         bi.width * Singleton<UIRoot>.Instance.Scale*0.8f,
                                         bi.height * Singleton<UIRoot>.Instance.Scale*0.8f), bi);
                GUI.DrawTexture(new Rect(Screen.width * 0.5f - ci.width * Singleton<UIRoot>.Instance.Scale * 0.5f*0.5f,
                                         Screen.height - ci.height * Singleton<UIRoot>.Instance.Scale * 2f *0.5f,
                                         ci.width * Singleton<UIRoot>.Instance.Scale*0.5f,
                                         ci.height * Singleton<UIRoot>.Instance.Scale*0.5f), ci);
                GUI.color = prevColor;
            }
        }
    }
}
