using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Plays one-shot effects on its own AudioSource and loops on child sources, each loop known
    /// by the key PlayLoop returns. Fades run on unscaled time.
    /// </summary>
    public class Sound : Singleton<Sound>
    {
        private class Loop
        {
            public AudioSource source;
            public float goalVolume;
            public float fadeSpeed;     // volume per second
            public bool stopping;
        }

        private AudioSource sfx_;
        private Dictionary<string, Loop> loops_ = new Dictionary<string, Loop>();
        private List<Loop> fading_ = new List<Loop>();
        private int loopCount_;
        private bool mute_;

        public float SfxVolume { get; } = 1f;

        /// <summary>
        /// Mutes every source this object plays on, effects and loops alike.
        /// </summary>
        public bool Mute
        {
            get { return mute_; }
            set
            {
                mute_ = value;
                Sfx.mute = value;
                foreach (Loop loop in loops_.Values)
                {
                    loop.source.mute = value;
                }
                foreach (Loop loop in fading_)
                {
                    loop.source.mute = value;
                }
            }
        }

        private AudioSource Sfx
        {
            get
            {
                if (sfx_ == null)
                {
                    sfx_ = RegistComponent<AudioSource>();
                    sfx_.playOnAwake = false;
                    sfx_.mute = mute_;
                }
                return sfx_;
            }
        }

        public void PlayOnce(AudioClip clip, float vol = 1f)
        {
            if (mute_)
            {
                return;
            }
            Sfx.PlayOneShot(clip, vol * SfxVolume);
        }

        /// <summary>
        /// Starts clip looping on a new child source, fading in over fadeTime seconds, and returns
        /// the key that StopLoop and IsPlayLoop take.
        /// </summary>
        public string PlayLoop(AudioClip clip, float vol, float fadeTime = 0f)
        {
            string key = "Loop_" + (++loopCount_);
            GameObject go = new GameObject(key);
            go.transform.parent = transform;

            Loop loop = new Loop();
            loop.source = go.AddComponent<AudioSource>();
            loop.source.playOnAwake = false;
            loop.source.clip = clip;
            loop.source.loop = true;
            loop.source.mute = mute_;
            loop.goalVolume = vol;
            if (fadeTime > 0f)
            {
                loop.source.volume = 0f;
                loop.fadeSpeed = vol / fadeTime;
                fading_.Add(loop);
            }
            else
            {
                loop.source.volume = vol;
            }
            loop.source.Play();

            loops_.Add(key, loop);
            return key;
        }

        /// <summary>
        /// Stops the loop, fading out over fadeTime seconds first. The key is no longer playing
        /// from this call on. An unknown or empty key does nothing.
        /// </summary>
        public void StopLoop(string key, float fadeTime = 0f)
        {
            Loop loop;
            if (string.IsNullOrEmpty(key) || !loops_.TryGetValue(key, out loop))
            {
                return;
            }
            loops_.Remove(key);

            loop.stopping = true;
            loop.goalVolume = 0f;
            if (fadeTime > 0f)
            {
                loop.fadeSpeed = loop.source.volume / fadeTime;
                if (!fading_.Contains(loop))
                {
                    fading_.Add(loop);
                }
            }
            else
            {
                fading_.Remove(loop);
                EndLoop(loop);
            }
        }

        public bool IsPlayLoop(string key)
        {
            return !string.IsNullOrEmpty(key) && loops_.ContainsKey(key);
        }

        private void Update()
        {
            for (int i = fading_.Count - 1; i >= 0; --i)
            {
                Loop loop = fading_[i];
                loop.source.volume = Util.FloatIncrease(loop.source.volume, loop.goalVolume, loop.fadeSpeed * Time.unscaledDeltaTime);
                if (loop.source.volume == loop.goalVolume)
                {
                    fading_.RemoveAt(i);
                    if (loop.stopping)
                    {
                        EndLoop(loop);
                    }
                }
            }
        }

        private void EndLoop(Loop loop)
        {
            loop.source.Stop();
            Destroy(loop.source.gameObject);
        }
    }
}
