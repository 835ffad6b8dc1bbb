using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	/**
	 * @brief PostEffect Class
	 * @description: Handles the visual effects in game such as main light, skybox and fog.
	 * Also, spawns the rain prefab.
	 **/
	public class PostEffect : UpBehaviour
	{
		#region enum
		/**
		 * @brief EffectType
		 * @description WEATHER EFFECT ENUM
		 * @param NORMAL - NORMAL EFFECT
		 * @param RAIN - RAIN EFFECT
		 * @param SUNSET - SUNSET EFFECT
		 * @param MAX - THE EFFECT COUNT
		 **/
		public enum EffectType
		{
			/// <summary>
			/// Values start at zero and count up; MAX is the number of real effects, not a usable
			/// look.
			/// </summary>
			NORMAL = 0,
			RAIN,
			SUNSET,
			MAX
		};
		#endregion
		
		protected EffectType curEffectType = EffectType.NORMAL;
		protected GameObject mainLight = null;
		protected Color mainLightColor = new Color();
	
		private void Start(){
			
		}
	
		/**
		 * @brief SetFilter
		 * @param t EffectType
		 **/
		public void SetFilter(EffectType t){
			// Undoes only the previous effect first, so the rain object from an earlier RAIN call
			// is destroyed before a new look is applied; NORMAL has nothing to undo.
			ReleaseFilter();
			
			switch(t){
			case EffectType.NORMAL:SetNormal(true);break;
			case EffectType.RAIN: SetRain(true);break;
			case EffectType.SUNSET: SetSunset(true);break;
			}
			
			// Recorded after the switch, so ReleaseFilter in the next call sees the effect that is
			// actually on screen. MAX matches no case and only changes this field.
			curEffectType = t;
		}
		
		/**
		 * @brief GetCurFilter
		 * @description Gets the current effect.
		 * @return Current EffectType
		 **/
		public EffectType GetCurFilter(){
			return curEffectType;
		}
		
		protected void ReleaseFilter(){
			// NORMAL and MAX need no cleanup; the next SetFilter overwrites light, sky and fog
			// anyway.
			switch(curEffectType){
			case EffectType.RAIN: SetRain(false);break;
			case EffectType.SUNSET: SetSunset(false); break;
			}
		}
		
		#region NORMAL EFFECT
		protected void SetNormal(bool on){
			if(on){
				//set main light color
				mainLight = GameObject.Find("Directional light");
				// Only logs; a missing light still throws on the next line, before sky, fog and
				// music change.
				if(mainLight == null){
					Debug.LogError("mainLight not found!");
				}
			
				mainLight.GetComponent<Light>().color = Color.white;
				mainLight.GetComponent<Light>().intensity = 0.6f;
				mainLight.GetComponent<Light>().shadowStrength = 0.7f;

				RenderSettings.skybox.CopyPropertiesFromMaterial(Singleton<Resource>.Instance.Load<Material>("Effect/skymap_normal"));
				RenderSettings.ambientLight = Util.ToColor(212, 212, 212, 255);
				RenderSettings.fogColor = Util.ToColor(32, 170, 206, 255);
				
				//change bgm
				Singleton<GameMain>.Instance.bgm.Play(SoundBGM.BGMList.AMBIENT);
			}
		}
		#endregion
		
		#region RAIN EFFECT
		protected void SetRain(bool on){
			if(on){
				//set rain
				GameObject rainObj = Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/rain");
				rainObj.name = "Rain"; // SetRain(false) finds it by this name
				// Parented to the camera so the rain follows the view; the local offset puts it
				// above and ahead of the camera.
				rainObj.transform.parent = Singleton<Talmeria.Up.Camera>.Instance.Main.transform;
				rainObj.transform.localPosition = new Vector3(0, 65, 180);
				
				// Copies properties into the current skybox material instead of swapping it, so
				// the scene's own skybox material is changed in place.
				RenderSettings.skybox.CopyPropertiesFromMaterial(Singleton<Resource>.Instance.Load<Material>("Effect/skymap_rain"));
				RenderSettings.ambientLight = Util.ToColor(126, 141, 241, 255);
				
				//set main light color
				mainLight = GameObject.Find("Directional light");
				if(mainLight == null){
					Debug.LogError("mainLight not found!");
				}

				mainLight.GetComponent<Light>().color = Util.ToColor(81, 82, 166, 255);
				mainLight.GetComponent<Light>().intensity = 0.9f;
				mainLight.GetComponent<Light>().shadowStrength = 0.5f;

				RenderSettings.fogColor = Util.ToColor(10, 21, 55, 255);

				//change bgm
				Singleton<GameMain>.Instance.bgm.Play(SoundBGM.BGMList.RAIN);
			}else{
				//remove rain
				GameObject.Destroy(Singleton<Talmeria.Up.Camera>.Instance.Main.transform.FindChild("Rain").gameObject);
			}
		}
		#endregion
		
		#region SUNSET EFFECT
		protected void SetSunset(bool on){
			if(on){
				//set main light color
				mainLight = GameObject.Find("Directional light");
				if(mainLight == null){
					Debug.LogError("mainLight not found!");
				}
			
				mainLight.GetComponent<Light>().color = Util.ToColor(255, 159, 56, 255);
				mainLight.GetComponent<Light>().intensity = 1.08f;
				mainLight.GetComponent<Light>().shadowStrength = 0.7f;

				//set sky
				RenderSettings.skybox.CopyPropertiesFromMaterial(Singleton<Resource>.Instance.Load<Material>("Effect/skymap_sunset"));
				RenderSettings.ambientLight = Util.ToColor(255, 133, 237, 255);
				
				//set fog color
				RenderSettings.fogColor = Util.ToColor(201, 101, 10, 255);

				//change bgm
				Singleton<GameMain>.Instance.bgm.Play(SoundBGM.BGMList.SUNSET);
			}
		}
		#endregion
	}
}
