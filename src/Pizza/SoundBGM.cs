/*
 * Holds the background music clips and plays one at a time as a loop through Sound.Instance,
 * keeping the handle PlayLoop returns so that same loop can be stopped later. Load must run before
 * Play, because the clip fields stay unset until then. OverlapGangBGM swaps the current track for
 * the gang clip and remembers the track it replaced, and RestoreGangBGM brings that track back;
 * the isOverlapGang flag pairs the two calls so repeating either one does nothing.
 */
using Talmeria.Up;
using UnityEngine;

namespace Talmeria.Pizza
{
    public class SoundBGM
    {
        public enum BGMList
        {
            NONE,
            AMBIENT,
            RAIN,
            SUNSET,
            HIPHOP,
            BGM_MAX,
        }

        /// <summary>
        /// Only Play changes this, and OverlapGangBGM copies it as the track to resume.
        /// </summary>
        protected BGMList curBGM = BGMList.AMBIENT; // 초기 값

        // clips
        protected AudioClip clipGang;
        protected AudioClip clipAmbient;
        protected AudioClip clipRain;
        protected AudioClip clipSunset;
        protected AudioClip clipHiphop;

        /// <summary>
        /// Handle from Sound.Instance.PlayLoop; Stop and OverlapGangBGM pass it back to StopLoop,
        /// and RestoreGangBGM replaces it with the resumed loop's handle.
        /// </summary>
        protected string loopKey;
        private bool isOverlapGang = false;
        private AudioClip overlapClip = null;
        private BGMList originBGM = BGMList.NONE;
        private string overlapLookKey = string.Empty;

        public void Load()
        {
            clipGang = Resource.Instance.Load<AudioClip>("BGM/gang_warning");
            clipAmbient = Resource.Instance.Load<AudioClip>("BGM/Clearsky");
            clipRain = Resource.Instance.Load<AudioClip>("BGM/raindrop");
            clipSunset = Resource.Instance.Load<AudioClip>("BGM/sunset");
            clipHiphop = Resource.Instance.Load<AudioClip>("BGM/bg_hiphop");
        }

        /// <summary>
        /// NONE, BGM_MAX and any value without a case give null, and the gang clip is never
        /// returned from here.
        /// </summary>
        public AudioClip GetClip(BGMList sel)
        {
            switch (sel)
            {
                case BGMList.AMBIENT:
                    return clipAmbient;
                case BGMList.RAIN:
                    return clipRain;
                case BGMList.SUNSET:
                    return clipSunset;
                case BGMList.HIPHOP:
                    return clipHiphop;
                default:
                    return null;
            }
        }

        public void Play(BGMList sel)
        {
            this.Stop();
            this.curBGM = sel;
            loopKey = Sound.Instance.PlayLoop(GetClip(sel), 1f, 0f);
        }

        public void Stop()
        {
            Sound.Instance.StopLoop(loopKey, 0f);
        }

        public void OverlapGangBGM()
        {
            if (this.isOverlapGang)
                return;
            
            this.isOverlapGang = true;
            this.overlapClip = clipGang;
            this.originBGM = curBGM;

            Sound.Instance.StopLoop(loopKey, 1f);
            overlapLookKey = Sound.Instance.PlayLoop(clipGang, 1f, 0.01f);
        }

        public void RestoreGangBGM()
        {
            if (!this.isOverlapGang)
                return;

            this.isOverlapGang = false;

            Sound.Instance.StopLoop(this.overlapLookKey, 1f);
            loopKey = Sound.Instance.PlayLoop(this.GetClip(this.originBGM), 1f, 0.2f);
        }
    }
}
