/*
 * Keeps at most one attack helicopter near the player while the character concept is MILITARY, and
 * removes it in any other concept. Update creates a helicopter whenever none exists and destroys
 * it once it is over 5000 units from the character, so a new one appears on the next frame. Start
 * registers for the rewind event, which shifts the helicopter back along z, and ReleaseInstance
 * removes that observer.
 */
using System;
using UnityEngine;
using Talmeria;
using Talmeria.Up;
using Talmeria.Pizza;
using Random = UnityEngine.Random;

namespace Talmeria.Pizza
{ 
    //---------------------------------------------------
    // Heli Manager class
    //---------------------------------------------------
    public class HeliManager : Singleton<HeliManager> 
    {
        private GameObject curHeli = null;
        public GameObject CurrentHeli
        {
            get { return curHeli; }
            set { curHeli = value; }
        }

        private void Start()
        {
            Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.REWIND_POSITION, OnRewindPosition, false);
        }

        public override void ReleaseInstance()
        {
            // Skips removal when the Event singleton has no instance.
            if (Singleton<Event>.CheckInstance() == false)
                return;
            Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.REWIND_POSITION, OnRewindPosition);
        }

        public void OnRewindPosition(object[] rewindLength)
        {
            // The first event argument is unboxed as float, so the sender must pass a boxed float
            // rather than another numeric type.
            float REWIND_DISTANCE = (float)rewindLength[0];

            if (CurrentHeli != null)
            {
                CurrentHeli.transform.position += -Vector3.forward * REWIND_DISTANCE;
            }
        }

        //================================================================

        private float nextTime=0.0f;
        
        private void CreateHeli()
        {
            // Clearing first keeps at most one helicopter alive.
            DestroyHeli();
            
            CurrentHeli = Singleton<Resource>.Instance.LoadInstance<GameObject>("Map/Prefabs/Object/attack_heli_a");

            // Half the time it spawns behind the character (z offset −400 to −6000), otherwise
            // ahead (1400 to 7000). In both cases it is 70–90 units up and within 90 units
            // sideways.
            if (Random.Range(0, 2) == 0)
            {
                // An offset past 5000 in total length lies beyond Update's limit, so that
                // helicopter is destroyed on the next frame and another position is drawn.
                Vector3 offset = new Vector3(Random.Range(-90.0f, 90.0f), Random.Range(70.0f, 90.0f), Random.Range(-400.0f, -6000.0f));

                CurrentHeli.transform.position = Singleton<GameMain>.Instance.CurrentCharacter.transform.position + offset;
            }
            else
            {
                Vector3 offset = new Vector3(Random.Range(-90.0f, 90.0f), Random.Range(70.0f, 90.0f), Random.Range(1400.0f, 7000.0f));

                CurrentHeli.transform.position = Singleton<GameMain>.Instance.CurrentCharacter.transform.position + offset;
                // Only the ahead case resets rotation to zero; the behind case keeps whatever
                // rotation LoadInstance gave it.
                CurrentHeli.transform.localEulerAngles = new Vector3(0, 0, 0);


            }
        }

        private void DestroyHeli()
        {
            if (CurrentHeli != null)
            {   
                UnityEngine.Object.Destroy(CurrentHeli);
                CurrentHeli = null;
            }
        }

        private void Update()
        {
            if (Singleton<CharManager>.Instance.CurConcept != CharManager.ConceptType.MILITARY)
            {
                if (CurrentHeli != null)
                {
                    DestroyHeli();
                }
                return;
            }

            if (CurrentHeli == null)
            {
                CreateHeli();
            }
            else
            {
                // Distance is measured in 3D from the character. Past 5000 the helicopter is
                // removed, and the creation branch above makes a new one on the next Update.
                if (Vector3.Distance(CurrentHeli.transform.position,Singleton<GameMain>.Instance.CurrentCharacter.transform.position) > 5000.0f)
                {
                    DestroyHeli();
                }
            }
        }
    };
} // end of namespace
