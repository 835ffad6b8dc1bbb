/*
 * Plays a sleep animation and shows a sleep effect at the "Panda_ef" anchor once the player has
 * stopped touching for just over a second. The next non-idle touch hides the effect and resets the
 * timer. Start must run first so the clip and effect exist.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharSleepyPanda : UpBehaviour
	{
		protected CharBase myBase;
		
		protected new Animation aniPlayer;
		protected AnimationClip aniSleep;
		
		protected float sleepTime;
		protected bool isSleeping;
		
		protected GameObject effectSleep;

		private void Start()
		{
			myBase = GetComponent<CharBase>();
			
			aniPlayer = GetComponent<Animation>();
			aniSleep = aniPlayer.GetClip("Sleep");
			
			effectSleep = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/sleep");
			effectSleep.transform.parent = Util.FindChild(transform, "Panda_ef");
			effectSleep.transform.localPosition = Vector3.zero;
			
			Singleton<Effect>.Instance.HideEffect(effectSleep);
		}

		private void Update()
		{
			// Zero means uninitialised. Start the idle timer now.
			if (sleepTime < 1) 
			{
				sleepTime = Time.time;
				isSleeping = false;
			}
			
			if (Singleton<Talmeria.Up.Touch>.Instance.CurrentState.state != InputState.STATE.IDLE) 
			{
				sleepTime = Time.time;
				
				// The effect is hidden only if it was shown, and the timer restarts from this
				// frame.
				if (isSleeping)
				{
					Singleton<Effect>.Instance.HideEffect(effectSleep);
				}
				
				isSleeping = false;
			}
			
			// The animation and effect start once per idle spell. After that the timer is pushed 3
			// seconds ahead and isSleeping blocks replays until a touch clears it.
			if (sleepTime + 1f < Time.time)
			{
				if (!isSleeping) 
				{
					aniPlayer.Play(aniSleep.name);
					
					Singleton<Effect>.Instance.ShowEffect(effectSleep);
					effectSleep.transform.localPosition = Vector3.zero;
				}
				
				isSleeping = true;
				sleepTime = Time.time + 3f;
			}
		}
	}
}
