/*
 * Ad gateway: PlayAd runs the given callback directly, with no ad shown here, unless isLoading is
 * set or IsSupported returns false.
 */
using UnityEngine;


namespace Talmeria.Pizza
{
	public class UnityAdsManager : Talmeria.Up.Singleton<UnityAdsManager>
	{
		private const string androidAppId = "YOUR_ANDROID_GAME_ID";
		private const string iosAppId = "YOUR_IOS_GAME_ID";

		public bool isLoading{ get; private set; }

		void Start(){
			isLoading = false;
		}

		public bool IsSupported()
		{
			return true;
		}

		public static bool UseUnityAdsCountry(){
			return true;
		}

		public void PlayAd(Callback  callback, string zone="rewardedVideoZone")
		{
			if (isLoading || !IsSupported()) {
				return;
			}
			callback();
		}

		private Callback endedEvent;

		public delegate void Callback();

		void OnEnable(){
		}

		void OnDisable(){
		}
	}
}
