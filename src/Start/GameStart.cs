using UnityEngine;

namespace Talmeria.Pizza
{
	/// <summary>
	/// The start: hands the engine every scene and prefab that Unity would load from scene and
	/// prefab files. The host and the tests call Register, then StandIn.LoadScene(FirstScene).
	/// </summary>
	public static class GameStart
	{
		public const string FirstScene = "Intro";

		public static void Register()
		{
			Scenes.Register();
			PrefabsChar.Register();
			PrefabsMap.Register();
			PrefabsEffect.Register();
		}

		/// <summary>
		/// A new object, optionally under a parent, at a local position.
		/// </summary>
		internal static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		internal static BoxCollider Box(GameObject go, float sx, float sy, float sz, float cy = 0f)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(sx, sy, sz);
			box.center = new Vector3(0f, cy, 0f);
			return box;
		}

		/// <summary>
		/// A legacy Animation holding clips given as name/length pairs.
		/// </summary>
		internal static Animation Clips(GameObject go, params object[] nameLength)
		{
			Animation ani = go.AddComponent<Animation>();
			for (int i = 0; i + 1 < nameLength.Length; i += 2)
			{
				AnimationClip clip = new AnimationClip();
				clip.name = (string)nameLength[i];
				clip.length = (float)nameLength[i + 1];
				ani.AddClip(clip, clip.name);
			}
			return ani;
		}
	}
}
