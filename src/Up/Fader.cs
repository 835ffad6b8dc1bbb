using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Receives the end of a fade with the param it was started with.
    /// </summary>
    public interface IFaderEvent
    {
        void OnFadeIn(object param);
        void OnFadeOut(object param);
    }

    /// <summary>
    /// Covers the screen with a colour whose alpha it fades, drawn over all GUI. Fades run on
    /// unscaled time, so they go on while the game is paused.
    /// </summary>
    public class Fader : Singleton<Fader>
    {
        public enum FadeState
        {
            FADE_STATE_NOTHING,
            FADE_STATE_FADEIN,
            FADE_STATE_FADEOUT
        }

        public enum ColorType
        {
            BLACK
        }

        private Texture2D texture_;
        private Color color_ = Color.black;
        private float alpha_;
        private FadeState state_ = FadeState.FADE_STATE_NOTHING;
        private float fadeTime_;
        private float accTime_;
        private IFaderEvent listener_;
        private object param_;
        private bool keepColor_;

        /// <summary>
        /// Covers the screen with the colour at once.
        /// </summary>
        public void FillFaderColor(ColorType type)
        {
            color_ = GetColor(type);
            alpha_ = 1f;
        }

        /// <summary>
        /// Fades from the covering colour to clear over time seconds, then calls
        /// listener.OnFadeIn(param).
        /// </summary>
        public void StartFadeIn(IFaderEvent listener, object param, float time)
        {
            StartFade(FadeState.FADE_STATE_FADEIN, listener, param, time);
            keepColor_ = false;
        }

        /// <summary>
        /// Fades from clear to the colour over time seconds, then calls listener.OnFadeOut(param).
        /// With keepColor the colour stays over the screen afterwards; without, it is lifted.
        /// </summary>
        public void StartFadeOut(IFaderEvent listener, object param, float time, ColorType type, bool keepColor)
        {
            color_ = GetColor(type);
            StartFade(FadeState.FADE_STATE_FADEOUT, listener, param, time);
            keepColor_ = keepColor;
        }

        private void StartFade(FadeState state, IFaderEvent listener, object param, float time)
        {
            state_ = state;
            listener_ = listener;
            param_ = param;
            fadeTime_ = time;
            accTime_ = 0f;
            alpha_ = state == FadeState.FADE_STATE_FADEIN ? 1f : 0f;
        }

        private static Color GetColor(ColorType type)
        {
            // BLACK is the only colour.
            return Color.black;
        }

        private void Update()
        {
            if (state_ == FadeState.FADE_STATE_NOTHING)
            {
                return;
            }

            accTime_ += Time.unscaledDeltaTime;
            float t = fadeTime_ > 0f ? Mathf.Clamp(accTime_ / fadeTime_, 0f, 1f) : 1f;
            alpha_ = state_ == FadeState.FADE_STATE_FADEIN ? 1f - t : t;
            if (t < 1f)
            {
                return;
            }

            // The state is cleared before the call, so the listener may start the next fade.
            FadeState done = state_;
            state_ = FadeState.FADE_STATE_NOTHING;
            if (done == FadeState.FADE_STATE_FADEIN)
            {
                listener_.OnFadeIn(param_);
            }
            else
            {
                if (!keepColor_)
                {
                    alpha_ = 0f;
                }
                listener_.OnFadeOut(param_);
            }
        }

        private void OnGUI()
        {
            if (alpha_ <= 0f)
            {
                return;
            }

            if (texture_ == null)
            {
                texture_ = new Texture2D(1, 1);
                texture_.name = "Fader";
                texture_.SetPixel(0, 0, Color.white);
                texture_.Apply();
            }

            GUI.depth = -1000;
            Color old = GUI.color;
            GUI.color = new Color(color_.r, color_.g, color_.b, alpha_);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture_);
            GUI.color = old;
        }
    }
}
