/*
 * Drives the tutorial through the Play and StandIn helpers. On a first start, the tutorial either
 * runs to its end or is skipped with Escape, and both ways land on GameMainCurved with the play_01
 * button showing. Opened from the options menu or the reward panel, the tutorial is drawn over the
 * menu with the main camera off. It is then removed by running out or by Escape, which brings back
 * the camera and a time scale of 1. Releasing the scene hides the tutorial, and it can be shown
 * again afterwards.
 */
using System.Linq;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void FirstStartRunsTheTutorialToItsEndThenLoadsTheMainMenuWithTheLoadingOverlay()
        {
            Play.Start();
            Play.Wait(1.5f);
            Assert.Equal("Tutorial", Application.loadedLevelName);
            Assert.True(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
            Assert.True(Play.Shows(StringTable.Get(StringKey.NPC_HOLDUP)));
            Assert.True(Play.Shows(StringTable.Get(StringKey.NPC_THIEF)));
            Assert.True(Play.Shows("how_g") && Play.Shows("how_h") && Play.Shows("hand_01"));
            // Before the hand press, the tutorial has the character and the main camera switched
            // off.
            CharBase model = Object.FindObjectOfType<CharBase>();
            Assert.False(model.enabled);
            Assert.False(GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>().enabled);

            // The hand presses and the model runs forward, then a swipe left runs it right and two
            // swipes right run it left; at the end the overlay is shown while the game loads.
            Vector3 start = model.transform.position;
            float maxZ = start.z, minX = start.x, maxX = start.x;
            bool pressed = false, loading = false;
            // The loop is capped at 720 frames and stops early once the level is no longer
            // Tutorial.
            for (int i = 0; i < 60 * 12 && Application.loadedLevelName == "Tutorial"; i++)
            {
                StandIn.Frame();
                // Loading the next level destroys the model, and Unity's overloaded != then treats
                // it as null.
                if (model != null)
                {
                    maxZ = Mathf.Max(maxZ, model.transform.position.z);
                    minX = Mathf.Min(minX, model.transform.position.x);
                    maxX = Mathf.Max(maxX, model.transform.position.x);
                }
                // The pressed hand and the loading icon appear only briefly, so each frame ORs
                // into a flag instead of checking once at the end.
                pressed |= Play.Shows("hand_02");
                // Some draws carry no texture, so the null check must come before StartsWith.
                loading |= StandIn.LastGUI.Any(d => d.texture != null && d.texture.StartsWith("LoadingIcon"));
            }
            Assert.True(pressed);
            // Only lower bounds are checked: more than 60 forward, and more than 30 on each side
            // of the start.
            Assert.True(maxZ > start.z + 60f && maxX > start.x + 30f && minX < start.x - 30f);
            Assert.Equal("GameMainCurved", Application.loadedLevelName);
            Assert.True(loading);
            // After the load settles, the tutorial object is gone and the shared main camera is
            // enabled again.
            Play.Wait(2f);
            Assert.True(Play.Shows("play_01"));
            Assert.False(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
            Assert.Null(Object.FindObjectOfType<TutorialMain>());
            Assert.True(Singleton<Talmeria.Up.Camera>.Instance.Main.enabled);
        }

        [Fact]
        public void EscapeInTheTutorialSkipsToTheMainMenu()
        {
            Play.Start();
            Play.Wait(4.5f);
            Assert.True(Play.Shows("hand_01"));
            bool loadEnded = false;
            // The observer is registered before Escape so it catches the LOADING_END event whose
            // first argument is the TutorialMain being left.
            Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.LOADING_END, a => loadEnded |= a[0] is TutorialMain, false);
            Play.Key(KeyCode.Escape);
            Play.Wait(2f);

            Assert.True(loadEnded);
            Assert.Equal("GameMainCurved", Application.loadedLevelName);
            Assert.True(Play.Shows("play_01"));
            Assert.False(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
            Assert.Null(Object.FindObjectOfType<TutorialGUI>());
            Assert.Null(GameObject.Find("CharCamera"));
        }

        [Fact]
        public void HowToPlayInOptionsShowsTheTutorialOverTheMenuUntilItEndsOrEscape()
        {
            Play.ToMenu();
            // Round 0 lets the tutorial run out over 12 seconds and round 1 ends it with Escape.
            // Opening it a second time also checks that the first ending left the menu reusable.
            for (int round = 0; round < 2; round++)
            {
                Play.Tap(Play.Find("option_01"));
                Play.Wait(1f);
                Play.Tap(Play.Find("howplay_01"));
                Play.Wait(1f);
                Assert.True(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
                Assert.False(Play.Shows("play_01"));
                Assert.False(Play.Shows("howplay_01"));
                Assert.False(Singleton<Talmeria.Up.Camera>.Instance.Main.enabled);

                if (round == 0)
                    Play.Wait(12f);
                else
                    Play.Key(KeyCode.Escape);
                Play.Wait(1f);
                Assert.False(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
                Assert.True(Play.Shows("play_01"));
                Assert.Null(Object.FindObjectOfType<TutorialGUI>());
                Assert.Null(GameObject.Find("CharCamera"));
                Assert.True(Singleton<Talmeria.Up.Camera>.Instance.Main.enabled);
                // Both endings must leave Time.timeScale at 1.
                Assert.Equal(1f, Time.timeScale);
            }
        }

        [Fact]
        public void ReleasingTheSceneWhileTheTutorialShowsHidesItAndItCanShowAgain()
        {
            Play.ToMenu();
            // The TutorialGUI is built and shown directly rather than reached through a menu
            // button.
            var gui = new GameObject("Tutorial").AddComponent<TutorialGUI>();
            UIRoot.Instance.AddChild(gui, 1000);
            gui.ShowTutorial();
            Play.Wait(1f);
            gui.ReleaseScene();
            Play.Wait(0.5f);
            Assert.False(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));

            // After ReleaseScene, the same instance must be able to show the tutorial again from
            // its first step.
            gui.ShowTutorial();
            Play.Wait(1f);
            Assert.True(Play.Shows("hand_01"));
        }

        [Fact]
        public void HowToPlayOnTheRewardPanelHidesThePanelAndBringsTheMenuBack()
        {
            Play.ToMenu();
            // What CharBase.Respawn does after a death past the first gift, with a best under 30.
            Singleton<FileOption>.Instance.beginnerProgress = 3;
            Singleton<GameMain>.Instance.mainGUI.ShowRewardPopup();
            Play.Wait(1f);
            Play.Tap(Play.Find("how_01"));
            Play.Wait(1f);
            Assert.True(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
            // The reward panel is hidden while the tutorial covers it.
            Assert.False(Singleton<GameMain>.Instance.mainGUI.popupReward.IsShow());

            Play.Key(KeyCode.Escape);
            Play.Wait(1f);
            Assert.False(Play.Shows(StringTable.Get(StringKey.HOW_TO_PLAY)));
            Assert.True(Play.Shows("play_01"));
            // Escape returns to the menu without showing the reward panel again, since its how_01
            // button is gone.
            Assert.False(Play.Shows("how_01"));
        }
    }
}
