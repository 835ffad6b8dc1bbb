/*
 * Jumper character: a CharBase with no behaviour of its own.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class CharJumper : CharBase
	{
	}
}
