using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Talmeria.Pizza;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pizza.Tests
{
    /// <summary>Starts the game as the host does (the start's first scene, a save folder) and drives it.</summary>
    static class Play
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pizza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Start(string folder = null, int width = 540, int height = 960)
        {
            StandIn.Reset();
            StandIn.DataFolder = folder ?? NewFolder();
            StandIn.SetScreen(width, height);
            GameStart.Register();
            StandIn.LoadScene(GameStart.FirstScene);
            return StandIn.DataFolder;
        }

        /// <summary>
        /// A start skipped to the main menu (intro, Escape in the Tutorial, or straight on with a save
        /// past it), with the state the stand-ins and the game keep in statics cleared, and the log dropped.
        /// </summary>
        public static string ToMenu(string folder = null)
        {
            foreach (string e in new[] { "queryInventorySucceededEvent", "queryInventoryFailedEvent", "purchaseSucceededEvent", "purchaseFailedEvent" })
            {
                typeof(GoogleIABManager).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            GPGSHelper.Scores.Clear();
            GPGSHelper.AchievementProgress.Clear();
            Social.localUser.authenticated = false;
            RewardGUI.isFreeGiftTaken = false;

            folder = Start(folder);
            Wait(4f);
            if (Application.loadedLevelName == "Tutorial")
            {
                Key(KeyCode.Escape);
                Wait(4f);
            }
            Assert.Equal("GameMainCurved", Application.loadedLevelName);
            Assert.True(Shows("play_01"));
            StandIn.TakeLog();
            return folder;
        }

        /// <summary>Hops forward until the runner dies (the first river row ahead).</summary>
        public static void UntilDeath()
        {
            for (int i = 0; i < 80 && !GameMain.Instance.CurrentCharBase.IsDeath(); i++)
            {
                Tap(new Vector2(270, 500));
                Wait(0.3f);
            }
            Assert.True(GameMain.Instance.CurrentCharBase.IsDeath());
        }

        public static bool WaitFor(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 0.1f)
            {
                Wait(0.1f);
            }
            return done();
        }

        public static void Wait(float seconds) => StandIn.Run(seconds);

        public static void Tap(Vector2 p)
        {
            StandIn.PointerDown(p); StandIn.Frame();
            StandIn.PointerUp(p); StandIn.Run(0.2f);
        }

        public static void Drag(Vector2 a, Vector2 b)
        {
            StandIn.PointerDown(a); StandIn.Frame();
            for (int i = 1; i <= 6; i++) { StandIn.PointerMove(Vector2.Lerp(a, b, i / 6f)); StandIn.Frame(); }
            StandIn.PointerUp(b); StandIn.Run(0.2f);
        }

        public static void Key(KeyCode k)
        {
            StandIn.KeyDown(k); StandIn.Frame();
            StandIn.KeyUp(k); StandIn.Run(0.2f);
        }

        /// <summary>The centre of the last frame's label with that text, or of the texture with that name.</summary>
        public static Vector2 Find(string textOrTexture)
        {
            var d = StandIn.LastGUI.LastOrDefault(x => x.text == textOrTexture || x.texture == textOrTexture);
            Assert.True(d != null, textOrTexture + " is not on screen");
            return new Vector2(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2);
        }

        public static bool Shows(string textOrTexture) =>
            StandIn.LastGUI.Any(x => x.text == textOrTexture || x.texture == textOrTexture);
    }
}
