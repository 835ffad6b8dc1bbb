using System.Collections;
using UnityEngine;

using Talmeria.Up;

namespace Talmeria.Pizza
{
    /// <summary>
    /// 
    /// 튜토리얼 처리 매니저.
    /// 
    /// </summary>
    public class TutorialMain : Singleton<TutorialMain>
    {
        // 비동기로 레벨 로딩 핸들러
        private AsyncOperation asyncLevel;
        
        private Talmeria.Pizza.TutorialGUI tutorialGUI = null;

        void Start () 
        {
            // 네이티브 매니저 생성
            NativeManager.Create();

            // 로딩 GUI 생성
            LoadingGUI.Create();


            FileOption.Instance.Load();

            // The GUI is added to this object, so destroying this object destroys the GUI too.
            tutorialGUI = gameObject.AddComponent<TutorialGUI>();

            UIRoot.Instance.AddChild(
                    tutorialGUI, 999);

            // The short delay lets the objects created above finish their setup before the
            // tutorial starts.
            Invoke("StartTutorial", 0.1f);
        }

        private void StartTutorial()
        {
            tutorialGUI.ShowTutorial();
            // isStarted stops Update from treating the not-yet-shown GUI as finished and leaving
            // early.
            isStarted = true;
        }

        private void ReleaseIntroScene()
        {
            UIRoot.Instance.DeleteChild(tutorialGUI);
            tutorialGUI = null;

            Destroy(gameObject);
        }

        private bool  isStarted = false;
	    void Update () 
        {
            // 타이틀 화면의 GUI  객체가 keepGameObj 에 들어있기 때문에
            // 혹시나 없으면 타이틀 화면 객체를 지우고 넘어간다.
            if (tutorialGUI == null)
            {
                Destroy(gameObject);
            }

            // When tutorialGUI is null the left-hand test is skipped only if isStarted is false; after
            // this object is destroyed the frame still runs, so this relies on the order of the tests.
            if ( ( isStarted && !tutorialGUI.IsShow() )
                  || Input.GetKeyDown(KeyCode.Escape) )
            {
                // Removes the GUI and destroys this object, which would stop its coroutines, so
                // the load coroutine runs on the loading GUI, kept across level loads.
                ReleaseIntroScene();

                LoadingGUI.Instance.StartCoroutine(LoadGameMain());
            }
	    }

        AsyncOperation asyncOp;
        IEnumerator LoadGameMain()
        {
            // LOADING_BEGIN is sent before the load starts and LOADING_END only after isDone, so
            // observers can show a loading screen between the two.
            Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);

            // 게임 인게임 씬
            asyncOp = Application.LoadLevelAsync("GameMainCurved");

            while (!asyncOp.isDone)
                yield return 0;
            Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
        }
    }
}
