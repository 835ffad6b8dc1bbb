using UnityEngine;

namespace Talmeria.Pizza
{
	/// <summary>
	/// The effects whose components or children the code reads. Every other effect is only shown
	/// and hidden, and stays the engine's blank placeholder.
	/// </summary>
	internal static class PrefabsEffect
	{
		public static void Register()
		{
			// CharBase sets the splash colour (blue for a river, black for a manhole).
			StandIn.AddPrefab("Effect/DivingFX", () => Particles("DivingFX"));

			// BlockElement puts the delivery label texture on the "title" child's shared material.
			StandIn.AddPrefab("Effect/CheckPoint", () =>
			{
				GameObject go = GameStart.Obj("CheckPoint");
				GameObject title = GameStart.Obj("title", go.transform, 0f, 60f, 0f);
				title.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Effect/delivery_title");
				return go;
			});

			// RandomBoxGUI spins the question mark for 1.6 s, then sets it back to Idle.
			StandIn.AddPrefab("Effect/recruit_qm", () =>
			{
				GameObject go = GameStart.Obj("recruit_qm");
				GameStart.Clips(go, "Rotate", 1.6f, "Idle", 2f);
				return go;
			});
		}

		static GameObject Particles(string name)
		{
			GameObject go = GameStart.Obj(name);
			go.AddComponent<ParticleSystem>();
			return go;
		}
	}
}
