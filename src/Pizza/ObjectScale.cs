/*
 * Component that only stores a public Size value, defaulting to 1.
 */
using UnityEngine;
using Talmeria.Up;
using Talmeria.Modules.Util;

namespace Talmeria.Pizza
{
	public class ObjectScale : UpBehaviour {
		
		public float Size = 1.0f;
	}
}
