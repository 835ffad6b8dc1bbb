/*
 * Fades a looping river sound in and out by how close the current character is to the river, a
 * distance reported by MapEngine. Start sets up the AudioSource with a 120-unit range and zero
 * volume, and FixedUpdate then starts, stops and scales it each physics step until StopRiverSound
 * turns it off.
 */
using Talmeria.Up;
using UnityEngine;

namespace Talmeria.Pizza
{
    public class SoundRiverControl : Singleton<SoundRiverControl>
    {
        protected AudioClip clip;
        protected AudioSource audioSrc = null;
        protected bool isActive = false;
        protected bool isPlaying = false;

        void Start()
        {
            clip = Resource.Instance.Load<AudioClip>("SFX/river_roof");
            audioSrc = GetComponent<AudioSource>();
            if (audioSrc == null)
                audioSrc = gameObject.AddComponent<AudioSource>();

            audioSrc.playOnAwake = false;
            audioSrc.clip = clip;

            audioSrc.minDistance = 0f;
            audioSrc.maxDistance = 120f;
            audioSrc.dopplerLevel = 0f;
            // Looping keeps the sound going while the character stays near; FixedUpdate alone
            // decides when it stops.
            audioSrc.loop = true;
            audioSrc.rolloffMode = AudioRolloffMode.Linear;
            audioSrc.volume = 0f;

            this.isActive = true;
        }

        void OnDestroy()
        {
            this.StopRiverSound();
        }

        public void StopRiverSound()
        {
            if (isPlaying)
            {
                audioSrc.Stop();
                isPlaying = false;
            }

            this.isActive = false;
        }

        void CheckMute()
        {
            if (audioSrc.mute != Sound.Instance.Mute)
                audioSrc.mute = Sound.Instance.Mute;
        }

        void FixedUpdate()
        {
            if (!isActive)
                return;

            if (GameMain.Instance.CurrentCharacter == null)
                return;

            CheckMute();
           
            // river
            float distance = MapEngine.Instance.GetDistanceFromRiver(GameMain.Instance.CurrentCharacter.transform.position);
            // maxDistance serves as the audible range here as well as an AudioSource setting.
            if (distance < audioSrc.maxDistance)
            {
                if (!audioSrc.isPlaying)
                    audioSrc.Play();
                isPlaying = true;

                // Volume falls linearly from the full SFX volume at the river to zero at
                // maxDistance; at distance 30 with maxDistance 120 and SfxVolume 1, it is (120 -
                // 30) / 120 = 0.75.
                audioSrc.volume = Sound.Instance.SfxVolume * ((audioSrc.maxDistance - distance) / audioSrc.maxDistance);
            }
            else
            {
                audioSrc.Stop();
                audioSrc.volume = 0f;
            }
        }
    }
}
