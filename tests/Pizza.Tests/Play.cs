using System;
using System.IO;
using System.Linq;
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
