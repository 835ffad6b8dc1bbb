using UnityEngine;
using Talmeria.Up;
using Talmeria.Modules.Util;

namespace Talmeria.Pizza
{
	/// <summary>
	/// Shock moves the object along one axis from 0 to maxDistance and back, each half lasting
	/// dampTime.
	/// </summary>
	public class ObjectDamper : UpBehaviour
	{
		
		public enum SelectVector {
			X = 0,
			Y,
			Z,
		};
		
		public float dampTime = 0.07f;
		public float maxDistance = -3.9f;
		public SelectVector selectVector = SelectVector.Y;
		
		protected float accTime = 0f;
		protected bool isShock = false;
		protected bool isDown = true;
		
		public void Shock(string param)
		{
			accTime = 0;
			isShock = true;
			isDown = true;
		}
		
		private void Update()
		{
			if(!isShock)
				return;
			
			Vector3 curPosition = this.transform.position;
			float distance = 0;
			if(isDown) {
				distance = Mathf.Lerp(0, maxDistance, accTime/dampTime);
				
				// Lerp clamps t at 1, so distance reaches maxDistance exactly once accTime passes
				// dampTime.
				if( Util.Same(distance, maxDistance) ) {
					isDown = false;
					accTime = 0f;
				}
			} else {
				distance = Mathf.Lerp(maxDistance, 0, accTime/dampTime);
				
				if( Util.Same(distance, 0) ) {
					isShock = false;
				}
			}
			
			switch(selectVector) {
			case SelectVector.X:
				// The selected world axis is set to distance itself, not offset from the start
				// position.
				curPosition.x = distance;
				break;
			case SelectVector.Y:
				curPosition.y = distance;
				break;
			case SelectVector.Z:
				curPosition.z = distance;
				break;
			}
			this.transform.position = curPosition;
			accTime += Time.deltaTime;
			
		}
		
	}
}
