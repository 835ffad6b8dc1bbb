// Stand-in for the Facebook SDK (FB.Init, FB.ActivateApp): init completes at once, app activation is logged.
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isGameShown);

    public static class FB
    {
        /// <summary>
        /// Answers complete at once; the hide-game callback is never needed.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Debug.Log("FB.Init");
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }
    }
}
