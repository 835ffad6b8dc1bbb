using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    /// <summary>
    /// Pauses and resumes a game in play: time stops and the resume panel shows. While isLock is
    /// set (the quit pop-up owns the time scale) Pause and Resume do nothing.
    /// </summary>
    public class PauseMgr : Singleton<PauseMgr>
    {
        /// <summary>
        /// The scene's resume panel; shown while paused, so its activeSelf tells whether the game is paused.
        /// </summary>
        public GameObject panelResume;

        public bool isLock { get; set; }

        /// <summary>
        /// Stops time; showPanel also shows the resume panel.
        /// </summary>
        public void Pause(bool showPanel)
        {
            if (isLock)
            {
                return;
            }

            Time.timeScale = 0f;
            if (showPanel)
            {
                panelResume.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the resume panel and lets time run again.
        /// </summary>
        public void Resume()
        {
            if (isLock)
            {
                return;
            }

            panelResume.SetActive(false);
            Time.timeScale = 1f;
        }
    }
}
