/*
 * Plays a one-time hungry animation and sound once the player has not touched for just over a
 * second. Any non-idle touch resets the timer and rearms it.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharHungryElephant : UpBehaviour
	{
		protected CharBase myBase;
		
		protected new Animation aniPlayer;
		protected AnimationClip aniHungry;
		
		protected AudioClip clipHungry;
		
		protected float hungryTime;
		protected bool isHungry;

		private void Start()
		{
			myBase = GetComponent<CharBase>();
			
			aniPlayer = GetComponent<Animation>();
			aniHungry = aniPlayer.GetClip("event");
			clipHungry = Singleton<Resource>.Instance.Load<AudioClip>("SFX/hungry");
		}

		private void Update()
		{
			// Zero means uninitialised. Start the idle timer now.
			if (hungryTime < 1) 
			{
				hungryTime = Time.time;
				isHungry = false;
			}
			
			if (Singleton<Talmeria.Up.Touch>.Instance.CurrentState.state != InputState.STATE.IDLE) 
			{
				hungryTime = Time.time;
				isHungry = false;
			}
			
			// After 1 idle second this fires. Pushing the timer 3 seconds ahead and setting
			// isHungry stops the animation and sound from replaying until a touch clears the flag.
			if (hungryTime + 1f < Time.time)
			{
				if (!isHungry) 
				{
					aniPlayer.Play(aniHungry.name);
					Singleton<Sound>.Instance.PlayOnce(clipHungry);
				}
				
				isHungry = true;
				hungryTime = Time.time + 3f;
			}
		}
	}
}
