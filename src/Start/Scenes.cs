using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	/// <summary>
	/// The scenes' objects at start, with the inspector values the code reads.
	/// </summary>
	internal static class Scenes
	{
		public static void Register()
		{
			StandIn.AddScene("Intro", Intro);
			StandIn.AddScene("Tutorial", Tutorial);
			StandIn.AddScene("GameMainCurved", GameMainCurved);
		}

		/// <summary>
		/// IntroMain does the rest (fader, intro GUI, loading the next scene).
		/// </summary>
		static void Intro()
		{
			GameStart.Obj("IntroMain").AddComponent<IntroMain>();
		}

		/// <summary>
		/// TutorialGUI turns the main camera off and on again (Up.Camera.Main is Camera.main).
		/// </summary>
		static void Tutorial()
		{
			MainCamera();
			GameStart.Obj("TutorialMain").AddComponent<TutorialMain>();
		}

		static void GameMainCurved()
		{
			MainCamera();

			// GameMain.IsShadowOff and PostEffect find it by name; values are PostEffect's NORMAL
			// filter with shadows on.
			GameObject lightObj = GameStart.Obj("Directional light", null, 0f, 300f, 0f);
			lightObj.transform.eulerAngles = new Vector3(50f, 150f, 0f);
			Light light = lightObj.AddComponent<Light>();
			light.color = Color.white;
			light.intensity = 0.6f;
			light.shadows = LightShadows.Hard;
			light.shadowStrength = 0.7f;

			// CharBase reads EventSystem.current.currentSelectedGameObject every frame.
			GameStart.Obj("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

			GameStart.Obj("GameMain").AddComponent<GameMain>();

			GameObject pauseObj = GameStart.Obj("PauseMgr");
			PauseMgr pause = pauseObj.AddComponent<PauseMgr>();
			GameObject panel = GameStart.Obj("panelResume", pauseObj.transform);
			panel.SetActive(false);
			pause.panelResume = panel;
		}

		/// <summary>
		/// Ahead of the runner at z 0 (GameMain keeps it 240-260 ahead at height 100) and looking
		/// back at it; GameMain sets the tilt (45 portrait, 31 landscape) and field of view.
		/// </summary>
		static void MainCamera()
		{
			GameObject camObj = GameStart.Obj("Main Camera", null, 0f, 100f, 250f);
			camObj.tag = Tags.GetTagStr(Tags.Tag.MainCamera);
			camObj.transform.eulerAngles = new Vector3(45f, 180f, 0f);
			UnityEngine.Camera cam = camObj.AddComponent<UnityEngine.Camera>();
			cam.fieldOfView = 90f;
			cam.nearClipPlane = 10f;
			cam.farClipPlane = 1200f;
		}
	}
}
