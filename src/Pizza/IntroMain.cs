/*
 * Drives the intro scene. Start shows the intro GUI and fades in from black with the "bi" key, and
 * it starts Facebook initialization. When that fade-in completes, OnFadeIn picks the next scene
 * from the saved data and begins loading it asynchronously. EndIntro waits for the load, then
 * switches the GUI to its fade. Update removes the GUI and destroys this object once the fade
 * reaches zero.
 */
using Facebook;
using Talmeria.Pizza;
using Talmeria.Up;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.IO;

namespace Talmeria.Pizza
{
    public class IntroMain : Singleton<IntroMain>, IFaderEvent
    {
        private AsyncOperation asyncLevel;
        private IntroGUI introGUI;

        private static Dictionary<string, int> yp = null;

        private void Start()
        {
            Singleton<LoadingGUI>.Create();

            introGUI = new IntroGUI();

            introGUI.CurState = IntroGUI.State.BI;
            Singleton<UIRoot>.Instance.AddChild(introGUI);

            // fade
            Singleton<Fader>.Instance.FillFaderColor(Fader.ColorType.BLACK);
            // The "bi" key comes back as the param of OnFadeIn, where it selects the scene-loading
            // branch.
            Singleton<Fader>.Instance.StartFadeIn(this, "bi", .8f);

            InitFaceBook();
        }

        private void InitFaceBook()
        {
            FB.Init(new InitDelegate (OnInitComplete), new HideUnityDelegate (OnHideUnity));
        }

        private void OnInitComplete()
        {
            FB.ActivateApp ();
        }

        private void OnHideUnity(bool isGameShown)
        {
            Debug.Log ("FB.Init fail");
        }

        private void Update()
        {
            if (introGUI.IsOverlapDone)
            {
                ReleaseIntroScene();
            }
        }

        private void ReleaseIntroScene()
        {
            Singleton<UIRoot>.Instance.DeleteChild(introGUI);
            introGUI = null;

            // Destroying this object stops Update, so the release happens only once.
            Destroy(gameObject);
        }

        public void OnFadeIn(object param)
        {
            // The param must be a string; any other type throws at this cast.
            string _param = (string)param;

            switch (_param)
            {
                case "intro":
                    // The "intro" and "ci" keys fade out after a one-second pause.
                    StartCoroutine(GoFadeOut(1f, "intro"));
                    break;
                case "ci":
                    StartCoroutine(GoFadeOut(1f, "ci"));
                    // iPad에서 표시가 되지 않아서 모든 방향 지원하도록 변경
                    Screen.orientation = ScreenOrientation.AutoRotation;
                    break;
                case "bi":
                    // With no save file, or with a loaded best score of 10 or less, the game goes
                    // to Tutorial; otherwise it goes to GameMainCurved.
                    if (! Singleton<FileCharacter>.Instance.CheckFile() )
                    {
                        asyncLevel = Application.LoadLevelAsync("Tutorial");
                    }
                    else
                    {
                       Singleton<FileCharacter>.Instance.Load();
                       if (Singleton<FileCharacter>.Instance.bestScore <=10)
                       {
                          asyncLevel = Application.LoadLevelAsync("Tutorial");
                       }
                        else
                       {
                          asyncLevel = Application.LoadLevelAsync("GameMainCurved");
                       }
                    }

                    StartCoroutine(EndIntro());
                    break;
            }
        }

        public void OnFadeOut(object param)
        {
            string _param = (string)param;
        }


        private IEnumerator GoFadeOut(float delay, string param)
        {
			yield return new WaitForSeconds (delay);
            Singleton<Fader>.Instance.StartFadeOut(this, param, .8f, Fader.ColorType.BLACK, true);
        }

        private IEnumerator EndIntro()
        {
            // The half-second wait happens before the load is polled, so the fade never starts
            // sooner than that.
            yield return new WaitForSeconds(.5f);

            while (!asyncLevel.isDone)
            {
                yield return new WaitForFixedUpdate();
            }

            // Starting the fade here makes Update release the intro about 1.25 seconds later, when
            // IsOverlapDone turns true.
            introGUI.CurState = IntroGUI.State.OVERLAP;
        }
    }
}
