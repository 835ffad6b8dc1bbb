using System.Collections;
using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Grabs a part of the rendered screen into a texture, kept until the next grab or clear.
    /// Sits on the main camera.
    /// </summary>
    public class ScreenShot : UpBehaviour
    {
        private Texture2D last_;

        /// <summary>
        /// Reads the rect (screen pixels, origin bottom left) once the frame has rendered, so the
        /// shot is ready from the next frame on.
        /// </summary>
        public void GrabScreenShot(Rect rect)
        {
            StartCoroutine(Grab(rect));
        }

        private IEnumerator Grab(Rect rect)
        {
            yield return new WaitForEndOfFrame();

            Texture2D shot = new Texture2D((int)rect.width, (int)rect.height);
            shot.name = "ScreenShot";
            shot.ReadPixels(rect, 0, 0);
            shot.Apply();
            last_ = shot;
        }

        public Texture2D GetLastScreenShot()
        {
            return last_;
        }

        public void ClearScreenShot()
        {
            if (last_ != null)
            {
                Destroy(last_);
            }
            last_ = null;
        }
    }
}
