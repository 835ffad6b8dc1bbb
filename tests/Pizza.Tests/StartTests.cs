/*
 * Tests the start-up intro: an image named BI is shown shortly after start, and a few seconds
 * later the intro loads either the tutorial or the main game. The choice depends on the saved best
 * score. Restarting with the folder returned by the first Play.Start keeps the save written in
 * between, so each run sees the score the test just stored.
 */
using System.IO;
using System.Linq;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroFadesInThenLoadsTutorialWithoutASaveAndRemovesItself()
        {
            Play.Start();
            Play.Wait(0.3f);
            Assert.True(Play.Shows("BI"));
            Play.Wait(5f);

            Assert.Equal("Tutorial", Application.loadedLevelName);
            // Once the next level is loaded, no IntroMain object may remain in the scene.
            Assert.Null(Object.FindObjectOfType<IntroMain>());
            Assert.False(Play.Shows("BI"));
            var log = StandIn.TakeLog();
            Assert.Contains(log, l => l.Contains("FB.Init"));
            Assert.Contains(log, l => l.Contains("FB.ActivateApp"));
        }

        [Fact]
        public void IntroLoadsTheGameWhenTheSavedBestIsAboveTen()
        {
            string folder = Play.Start();
            Play.Wait(5f);
            Singleton<FileCharacter>.Instance.Load();
            // A best of exactly 10 still leads to the tutorial and 11 leads to GameMainCurved, so
            // the rule is strictly greater than ten.
            Singleton<FileCharacter>.Instance.bestScore = 10;
            Singleton<FileCharacter>.Instance.Save();
            Play.Start(folder);
            Play.Wait(5f);
            Assert.Equal("Tutorial", Application.loadedLevelName);

            Singleton<FileCharacter>.Instance.bestScore = 11;
            Singleton<FileCharacter>.Instance.Save();
            Play.Start(folder);
            Play.Wait(5f);
            Assert.Equal("GameMainCurved", Application.loadedLevelName);
        }
    }
}
