using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharHungryElephant : UpBehaviour
	{
		protected CharBase myBase;
		
		protected new Animation aniPlayer;
		protected AnimationClip aniSleep;
		
		protected AudioClip clipHungry;
		
		protected float sleepTime;
		protected bool isSleeping;

		private void Start()
		{
			myBase = GetComponent<CharBase>();
			
			aniPlayer = GetComponent<Animation>();
			aniSleep = aniPlayer.GetClip("event");
			clipHungry = Singleton<Resource>.Instance.Load<AudioClip>("SFX/hungry");
		}

		private void Update()
		{
			// A value below 1 marks an unset timer, so it starts counting from the first frame.
			if (sleepTime < 1) 
			{
				sleepTime = Time.time;
				isSleeping = false;
			}
			
			// Any touch that is not idle resets the idle timer and wakes the elephant.
			if (Singleton<Talmeria.Up.Touch>.Instance.CurrentState.state != InputState.STATE.IDLE) 
			{
				sleepTime = Time.time;
				isSleeping = false;
			}
			
			// After one idle second the hungry animation and sound play once; pushing the timer 3
			// seconds ahead keeps the idle check passing without replaying them.
			if (sleepTime + 1f < Time.time)
			{
				if (!isSleeping) 
				{
					aniPlayer.Play(aniSleep.name);
					Singleton<Sound>.Instance.PlayOnce(clipHungry);
				}
				
				isSleeping = true;
				sleepTime = Time.time + 3f;
			}
		}
	}
}
