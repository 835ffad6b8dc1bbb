/*
 * Plays a reading animation and shows a reading effect at the "Penguin_ef" anchor after just over
 * a second without touch. This happens only while the attached CharBase is missing or alive. A
 * non-idle touch hides the effect and rearms it. Start must run first so the clip and effect
 * exist.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharSmartPenguin : UpBehaviour
	{
		protected CharBase myBase;
		
		protected new Animation aniPlayer;
		protected AnimationClip aniReading;
		
		protected float readingTime;
		protected bool isReading;
		
		protected GameObject effectReading;

		private void Start()
		{
			myBase = GetComponent<CharBase>();
			
			aniPlayer = GetComponent<Animation>();
			aniReading = aniPlayer.GetClip("Event");
			
			effectReading = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/Read");
			effectReading.transform.parent = Util.FindChild(transform, "Penguin_ef");
			effectReading.transform.localPosition = Vector3.zero;
			
			Singleton<Effect>.Instance.HideEffect(effectReading);
		}

		private void Update()
		{
			// Zero means uninitialised. Start the idle timer now.
			if (readingTime < 1) 
			{
				readingTime = Time.time;
				isReading = false;
			}
			
			if (Singleton<Talmeria.Up.Touch>.Instance.CurrentState.state != InputState.STATE.IDLE) 
			{
				readingTime = Time.time;
				
				// The effect is hidden only if it was shown, and the timer restarts from this
				// frame.
				if (isReading)
				{
					Singleton<Effect>.Instance.HideEffect(effectReading);
				}
				
				isReading = false;
			}
			
			if (readingTime + 1f < Time.time)
			{
				// While the character is dead the timer is not advanced, so this check repeats
				// every frame and never starts reading.
				if (myBase == null || !myBase.IsDeath())
				{
					if (!isReading) 
					{
						aniPlayer.Play(aniReading.name);
						
						Singleton<Effect>.Instance.ShowEffect(effectReading);
						effectReading.transform.localPosition = Vector3.zero;
					}
					
					// Pushing the timer 3 seconds ahead and keeping isReading true stops replays
					// until a touch clears the flag.
					isReading = true;
					readingTime = Time.time + 3f;
				}
			}
		}
	}
}
