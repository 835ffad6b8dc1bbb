/*
 * Reads the running app's version name and code from Android's package manager through Unity's
 * Java bridge, so it only works in Android builds. The name is cached after the first read, while
 * the code is fetched again on every call.
 */
using UnityEngine;

namespace Talmeria.Up
{
    public class AndroidVersionCheck
    {
        protected static string verName = null;

        public static string GetAppVersionName()
        {
            if (verName == null)
            {
                AndroidJavaObject info = GetPackageInfo();
                verName = info.Get<string>("versionName");
            }

            return verName;
        }

        public static int GetAppVersionCode()
        {
            AndroidJavaObject info = GetPackageInfo();
            return info.Get<int>("versionCode");
        }

        public static AndroidJavaObject GetPackageInfo()
        {
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject context = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");
            // Goes from Unity's current activity to its application context, then asks the package
            // manager for this package's info with flags 0.
            return packageManager.Call<AndroidJavaObject>("getPackageInfo", new object[] { context.Call<string>("getPackageName"), 0 });
        }
    }
}
