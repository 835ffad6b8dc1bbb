/*
 * Plays a short dip on the object it is attached to. Shock picks a motion from "left", "center" or
 * "right". Update then animates that motion to its peak over dampTime seconds, returns it over the
 * same time and stops. The centre motion shifts y by centerDown, while left and right tilt around
 * x by -leftRotate and +rightRotate.
 */
using UnityEngine;

using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class ShipSisoDamper : UpBehaviour
	{
		public float dampTime = 0.07f;
		public float leftRotate = 5.0f;
		public float centerDown = -3.9f;
		public float rightRotate = 15.0f;
		
		protected enum Dir { LEFT = 0, CENTER, RIGHT, }
			
		protected float accTime = 0.0f;
		protected float originY = 0.0f;
		protected bool isShock = false;
		protected Dir dir;
		protected bool isDown = true;
		
		public ShipSisoDamper()
		{
		}
		
		public void Shock(string param)
		{
			// Any other string keeps the previous direction but still restarts the motion.
			switch(param) {
			case "left":	dir = Dir.LEFT;		break;
			case "center":	dir = Dir.CENTER;	break;
			case "right":	dir = Dir.RIGHT;	break;
			}
			
			// Captures the resting height only when no shock is running; a shock that arrives
			// mid-motion keeps the base of the running one.
			if(isShock == false)	originY = this.transform.position.y;
			accTime = 0.0f;
			isShock = true;
			isDown = true;
		}
		void Update()
		{
			if(isShock == false)	return;
			
			Vector3 pos = this.transform.position;
			Vector3 rot = this.transform.localEulerAngles;
			
			float value = 0.0f;
			switch(dir) {
			case Dir.CENTER:
				if(isDown) {
					// Lerp clamps its fraction at 1, so value reaches the peak once accTime
					// reaches dampTime; the phase then flips and accTime resets. With dampTime
					// 0.07 at 60 frames per second, each phase takes about five to six frames.
					value = Mathf.Lerp(originY, centerDown + originY, accTime / dampTime);
					if(Util.Same(value, centerDown + originY)) {
						isDown = false;
						accTime = 0.0f;
					}
				}	
				else {
					value = Mathf.Lerp(centerDown + originY, originY, accTime / dampTime);
					if(Util.Same(value, originY))	isShock = false;
				}
				pos.y = value;
				break;
				
			case Dir.LEFT:
				if(isDown) {
					value = Mathf.Lerp(0.0f, leftRotate, accTime / dampTime);
					if(Util.Same(value, leftRotate)) {
						isDown = false;
						accTime = 0.0f;
					}
				}	
				else {
					value = Mathf.Lerp(leftRotate, 0.0f, accTime / dampTime);
					if(Util.Same(value, 0.0f))	isShock = false;
				}
				// Rotation x is set outright from a zero baseline, so any x tilt the object
				// already had is replaced while the shock runs.
				rot.x = -value;
				break;
				
			case Dir.RIGHT:
				if(isDown) {
					value = Mathf.Lerp(0.0f, rightRotate, accTime / dampTime);
					if(Util.Same(value, rightRotate)) {
						isDown = false;
						accTime = 0.0f;
					}
				}	
				else {
					value = Mathf.Lerp(rightRotate, 0.0f, accTime / dampTime);
					if(Util.Same(value, 0.0f))	isShock = false;
				}
				rot.x = value;
				break;
			}

			this.transform.position = pos;
			this.transform.localEulerAngles = rot;
			// accTime grows after it is used, so the first frame of each phase sits exactly at
			// that phase's start value.
			accTime += Time.deltaTime;
		}
	}
}
