/*
 * Makes the character on this object cry at random intervals: a sound, a map notification, a
 * camera shake and a particle effect, skipped while the attached CharBase reports death. Start
 * must run before Update so the clip and effect exist.
 */
using System;
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharDepressedLion : UpBehaviour
	{
		protected CharBase myBase;
		
		protected float cryTime;
		protected AudioClip clipCry;
		protected GameObject effectCry;
		
		private void Start()
		{
			clipCry = Singleton<Resource>.Instance.Load<AudioClip>("SFX/lion_cry");
			
			effectCry = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/lion_cry");
			// The effect is parented under the child named "Penguin_ef" and zeroed, so it plays at
			// that anchor.
			effectCry.transform.parent = Util.FindChild(transform, "Penguin_ef");
			effectCry.transform.localPosition = Vector3.zero;
			
			Singleton<Effect>.Instance.HideEffect(effectCry);

			myBase = GetComponent<CharBase>();
		}

		private void Update()
		{
			// Zero means unscheduled; the first cry lands 5 to 10 seconds after the first frame.
			if (cryTime < 1) cryTime = Time.time + UnityEngine.Random.Range(5f, 10f);
			
			if (cryTime < Time.time)
			{
				// When dead, cryTime is not advanced, so this check repeats every frame.
				if (myBase == null || !myBase.IsDeath())
				{
					Singleton<Sound>.Instance.PlayOnce(clipCry);
					Singleton<MapEngine>.Instance.SetLionCry();
					
					Singleton<Talmeria.Up.Camera>.Instance.Shake(2f, 0.05f, 0.5f);
					Singleton<Effect>.Instance.ShowEffect(effectCry);
					effectCry.transform.localPosition = Vector3.zero;
					
					// Later cries wait 5 to 20 seconds.
					cryTime = Time.time + UnityEngine.Random.Range(5f, 20f);
				}
			}
		}
	}
}
