/*
 * Keeps two rubble prefabs in static fields and clones one of them at random. LoadRubblePrefabs
 * must run before CreateRubbleRandom, which instantiates from those fields.
 */
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class RubbleFactory
	{
		private static GameObject prefabRubble02;
		private static GameObject prefabRubble03;
				
		/// load rubble prefabs
		public static void LoadRubblePrefabs()
		{	
			ReleaseRubblePrefabs();

			prefabRubble02 = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/rubble_02");
			prefabRubble03 = Singleton<Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/rubble_03");
		}
		
		/// release rubble prefabs
		public static void ReleaseRubblePrefabs()
		{
			prefabRubble02 = null;
			prefabRubble03 = null;
		}
		
		/// create new obstacle
		public static GameObject CreateRubbleRandom()
		{
			GameObject go = null;
			// Integer Random.Range excludes 2, so each prefab has an even chance.
			switch(UnityEngine.Random.Range(0, 2)) {
			case 0:	go = UnityEngine.Object.Instantiate(prefabRubble02);	break;
			case 1:	go = UnityEngine.Object.Instantiate(prefabRubble03);	break;
			}
			return go;
		}
	}
}
