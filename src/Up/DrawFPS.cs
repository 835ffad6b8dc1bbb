/*
 * Shows a frames-per-second label near the top right of the screen, refreshed about once a second;
 * in debug builds the F key toggles it.
 */
using UnityEngine;

namespace Talmeria.Up
{
    public class DrawFPS : UpBehaviour
    {
        // initialize count, fps, lastTime
        private int count;
        private float fps;
        private float lastTime;
        private string fpsStr;
        GUIStyle style;

        public bool bShow = true;

        // Use this for initialization
        void Start()
        {
            count = 0;
            lastTime = Time.time;
            fpsStr = string.Empty;
        }

        // Update is called once per frame
        void Update()
        {
            if (Debug.isDebugBuild && Input.GetKeyDown("f"))
                bShow = bShow ? false : true;

            // Readings are whole frame counts over a window of at least one second, so a late
            // frame can make the value read slightly below the true rate.
            if (lastTime + 1 <= Time.time)
            {
                fps = count;
                count = 0;
                lastTime = Time.time;
                fpsStr = fps + "fps";
            }
            count++;
        }

        void OnGUI()
        {
            if (bShow)
            {
                if (style == null)
                {
                    style = new GUIStyle();
                    style.fontSize = 20;
                    style.normal.textColor = Color.white;
                }
                UnityEngine.GUI.Label(new Rect(Screen.width * 0.7f, 5f, 200f, 60f), fpsStr, style);
            }
        }
    }
}
