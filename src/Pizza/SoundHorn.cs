/*
 * Plays a horn or siren clip from this object at random intervals while the current character is
 * within range, under limits shared by all instances through static fields. Start picks the clip,
 * using a random type when RANDOM is set, prepares an AudioSource and schedules the first attempt;
 * Update then tries again each time the timer runs out. A static counter allows at most two horns
 * at once, and a static flag per type keeps one type from sounding twice at the same time.
 * CheckPlayState or StopHorn frees both when the clip ends or the object stops.
 */
using Talmeria.Up;
using System.Collections;
using UnityEngine;

namespace Talmeria.Pizza
{
    public class SoundHorn : UpBehaviour
    {
        public enum HornType
        {
            BBANG,             // 퐝!
            DDI,               // 띠뤼~
            DDIIII,            // 뛰이~
            BOO,               // 부우우ㅜ웅~
            BBOOAAHHH,         // 뿌우아!
            DDIHUAHHH,         // 디화아화아화아~
            HUOOAAHHH,         // 후우와~
            CABLECAR,          // 띠리링
            AMBULANCE,         // 앰뷸런스
            POLICE,            // 경찰
            FIRE,              // 소방차
            RANDOM,
        }

        public HornType myHorn = HornType.RANDOM;
        public float validDistanceFromCharacter = 195f;
        public float repeatMinTime = 0.5f;
        public float repeatMaxTime = 10f;

        protected AudioClip clip;
        protected AudioSource audioSrc = null;
        protected float nextHornTime = 0f;
        protected bool isActive = false;
        protected bool isPlaying = false;
        /// <summary>
        /// Number of horns sounding across all instances; Update starts a new one only while this
        /// is below 2.
        /// </summary>
        public static int curPlayCount = 0;
        /// <summary>
        /// One flag per type, sized by the index of RANDOM, so RANDOM gets no slot; the eleven
        /// types before it give eleven entries.
        /// </summary>
        public static bool[] usingHorn = new bool[(int)HornType.RANDOM];

        void Start()
        {
            // Random.Range with int arguments excludes the upper bound, so the roll gives 0 to 10
            // and never RANDOM, which has no slot in usingHorn.
            if (myHorn == HornType.RANDOM) myHorn = (HornType)Random.Range(0, (int)HornType.RANDOM);


            switch (myHorn)
            {
                case HornType.BBANG:
                    clip = Resource.Instance.Load<AudioClip>("SFX/horn_01");
                    break;

                case HornType.DDI:
                    clip = Resource.Instance.Load<AudioClip>("SFX/horn_02");
                    break;

                case HornType.BOO:
                    clip = Resource.Instance.Load<AudioClip>("SFX/horn_03");
                    break;

                case HornType.DDIIII:
                    clip = Resource.Instance.Load<AudioClip>("SFX/horn_04");
                    break;

                case HornType.BBOOAAHHH:
                    clip = Resource.Instance.Load<AudioClip>("SFX/car_tr");
                    break;

                case HornType.DDIHUAHHH:
                    clip = Resource.Instance.Load<AudioClip>("SFX/car_01");
                    break;

                case HornType.HUOOAAHHH:
                    clip = Resource.Instance.Load<AudioClip>("SFX/car_02");
                    break;

                case HornType.CABLECAR:
                    clip = Resource.Instance.Load<AudioClip>("SFX/cablecar");
                    break;

                case HornType.AMBULANCE:
                    clip = Resource.Instance.Load<AudioClip>("SFX/ambo_siren");
                    break;

                case HornType.POLICE:
                    clip = Resource.Instance.Load<AudioClip>("SFX/police_siren");
                    break;

                case HornType.FIRE:
                    clip = Resource.Instance.Load<AudioClip>("SFX/fire_siren");
                    break;
            }

            audioSrc = GetComponent<AudioSource>();
            if (audioSrc == null)
                audioSrc = gameObject.AddComponent<AudioSource>();

            audioSrc.playOnAwake = false;
            audioSrc.volume = Sound.Instance.SfxVolume;
            audioSrc.mute = Sound.Instance.Mute;

            // With the default fields the first attempt comes a random 0.5 to 10 seconds after
            // Start, so objects started together do not all try at the same moment.
            this.nextHornTime = Time.time + Random.Range(repeatMinTime, repeatMaxTime);
            this.isActive = true;
        }

        void OnDestroy()
        {
            this.StopHorn();
        }

        /// <summary>
        /// Frees the shared counter and type flag only while this instance holds them, so a second
        /// call, or OnDestroy after the clip has ended, does not decrement twice. Clearing isActive
        /// also stops Update from scheduling more attempts.
        /// </summary>
        public void StopHorn()
        {
            if (isPlaying)
            {
                audioSrc.Stop();
                isPlaying = false;
                --curPlayCount;
                usingHorn[(int)myHorn] = false;
            }
            this.isActive = false;
        }

        IEnumerator CheckPlayState()
        {
            yield return new WaitForSeconds(0.1f);

            // Checks once per fixed step until the source finishes; if StopHorn runs first,
            // isPlaying is already false and the loop exits without freeing the slot again.
            while (isPlaying)
            {
                if (!audioSrc.isPlaying)
                {
                    isPlaying = false;
                    --curPlayCount;
                    usingHorn[(int)myHorn] = false;
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
        }

        void CheckMute()
        {
            if (audioSrc.mute != Sound.Instance.Mute)
                audioSrc.mute = Sound.Instance.Mute;
        }

        void Update()
        {
            if (!isActive)
                return;

            CheckMute();

            // The timer is set again whether or not a horn starts, so a skipped attempt (no
            // character, too far, two horns already playing, or this type busy) waits for the next
            // random interval.
            if (Time.time >= this.nextHornTime)
            {
                if (GameMain.Instance.CurrentCharacter != null)
                {
                    if (Vector3.Distance(GameMain.Instance.CurrentCharacter.transform.position, transform.position) <= validDistanceFromCharacter)
                    {
                        if (curPlayCount < 2)
                        {
                            if (!usingHorn[(int)myHorn])
                            {
                                audioSrc.clip = clip;
                                audioSrc.Play();
                                ++curPlayCount;
                                usingHorn[(int)myHorn] = true;
                                isPlaying = true;
                                StartCoroutine(CheckPlayState());
                            }                            
                        }
                    }
                }

                this.nextHornTime = Time.time + Random.Range(repeatMinTime, repeatMaxTime);
            }
        }
    }
}
