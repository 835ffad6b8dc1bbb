// Stand-in for Unity's legacy Animation: clips with a length, states whose time advances with Time.deltaTime * speed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animation asset: only its length matters here.</summary>
    public class AnimationClip : Object
    {
        /// <summary>Seconds; settable in the stand-in.</summary>
        public float length { get; set; } = 1f;
    }

    /// <summary>One clip on an Animation: enabled while it plays.</summary>
    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public bool enabled;

        public float length { get { return clip == null ? 0f : clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    /// <summary>Plays clips by name; each plays once: it stops (and rewinds) at its end, as nothing sets another wrap mode.</summary>
    public class Animation : Behaviour
    {
        private List<AnimationState> states = new List<AnimationState>();
        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return states.Exists(s => s.enabled); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s == null)
            {
                s = new AnimationState { name = newName };
                states.Add(s);
            }
            s.clip = clip;
        }

        public void RemoveClip(string clipName)
        {
            states.RemoveAll(s => s.name == clipName);
        }

        public AnimationClip GetClip(string name)
        {
            return this[name]?.clip;
        }

        /// <summary>Stops the other clips; a clip already playing is not rewound.</summary>
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in states)
            {
                if (other != s)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            }
            s.enabled = true;
            return true;
        }

        /// <summary>No blending here: the same as Play.</summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        // Called by the frame loop after the coroutines, as Unity animates before LateUpdate.
        internal void Advance(float dt)
        {
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += dt * s.speed;
                if (s.time >= s.length || s.time < 0f)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }
    }
}
