/*
 * Checks the main menu scene reached after the first start, with the save edited to control the
 * best score and the daily gift timer. Each test calls Menu, which runs a first start to get a
 * save folder, rewrites FileCharacter and FileOption there, and starts again on that folder so the
 * scene reads the edited files. Assertions read the last frame's GUI draws through Play.Shows and
 * Alpha. They read the loops playing on Sound's child AudioSources through PlayingLoops, and
 * singletons such as GameMain and FileOption.
 */
using System;
using System.Linq;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class MainSceneTests
    {
        [Fact]
        public void MenuAfterTheIntroShowsBoardGoldBestCharacterAndPopsPlay()
        {
            Menu(hoursSinceGift: 1);

            Assert.Equal("GameMainCurved", Application.loadedLevelName);
            // Shows matches a label text or texture name anywhere in the last frame; "Best 11"
            // follows from the best score Menu saved.
            Assert.True(Play.Shows("BI02"));
            Assert.True(Play.Shows("Best 11"));
            Assert.True(Play.Shows("100"));
            Assert.False(Play.Shows("Daily Gift"));
            // Unity suffixes an instantiated copy with "(Clone)", so the runner is a spawned
            // STREETMAN prefab, placed at the origin.
            Assert.Equal("STREETMAN(Clone)", GameMain.Instance.CurrentCharacter.name);
            Assert.Equal(Vector3.zero, GameMain.Instance.CurrentCharacter.transform.position);
            Assert.True(PlayButtonGrows());
            // Array equality means exactly one loop plays, the one BgmFor picks for the current
            // filter.
            Assert.Equal(new[] { BgmFor(GameMain.Instance.postEffect.GetCurFilter()) }, PlayingLoops());
            Assert.DoesNotContain(StandIn.TakeLog(), l => l.Contains("Exception"));
        }

        [Fact]
        public void DailyGiftOpensFirstAfterADayAndGrantsACommonCharacter()
        {
            // Twenty-five hours is past the one-day wait, so the gift is due; the shorter 2.5 s
            // wait catches the popup before the further three seconds in which the gift is
            // granted.
            string folder = Menu(hoursSinceGift: 25, wait: 2.5f);
            Assert.True(Play.Shows("Daily Gift"));
            Assert.False(Play.Shows("play_01"));
            Play.Wait(3f);

            var owned = FileCharacter.Instance.listCharacters;
            // The starting character sits at index 0 and the gift at index 1, stored as enum names
            // that Util.ToEnum turns back.
            Assert.Equal(2, owned.Count);
            var gift = Util.ToEnum<CharManager.CharType>(owned[1]);
            Assert.Contains(gift, CharManager.Instance.GetCommonCharacters());
            Assert.False(GameMain.Instance.CanDailyGift());

            Play.Tap(Play.Find("back_01"));
            Play.Wait(2f);
            Assert.True(Play.Shows("new"));
            Assert.True(PlayButtonGrows());

            // A restart on the same folder must neither reopen the popup nor lose the gift, so
            // both the grant time and the character list were saved.
            Play.Start(folder);
            Play.Wait(5f);
            Assert.False(Play.Shows("Daily Gift"));
            Assert.Contains(gift.ToString(), FileCharacter.Instance.listCharacters);

            // The one-day boundary: a grant five seconds short of a day ago is not due, one a day
            // ago is, since the clock has moved past the full day by the time CanDailyGift runs.
            FileOption.Instance.lastDailyGiftTime = DateTime.Now.AddDays(-1).AddSeconds(5).Ticks;
            Assert.False(GameMain.Instance.CanDailyGift());
            FileOption.Instance.lastDailyGiftTime = DateTime.Now.AddDays(-1).Ticks;
            Assert.True(GameMain.Instance.CanDailyGift());
        }

        [Fact]
        public void BgmFollowsFilterDogAndGangAndMuteAndShadowsFollowTheOptions()
        {
            Menu(hoursSinceGift: 1);
            var post = GameMain.Instance.postEffect;
            var light = GameObject.Find("Directional light").GetComponent<Light>();
            Assert.Equal(LightShadows.Hard, light.shadows);

            // Each filter swaps the single loop: RAIN plays raindrop and hangs a "Rain" child on
            // the main camera, SUNSET plays sunset and removes that child.
            post.SetFilter(PostEffect.EffectType.RAIN);
            Play.Wait(1f);
            Assert.Equal(new[] { "raindrop" }, PlayingLoops());
            Assert.NotNull(Talmeria.Up.Camera.Instance.Main.transform.Find("Rain"));
            post.SetFilter(PostEffect.EffectType.SUNSET);
            Play.Wait(1f);
            Assert.Equal(new[] { "sunset" }, PlayingLoops());
            Assert.Null(Talmeria.Up.Camera.Instance.Main.transform.Find("Rain"));

            GameMain.Instance.ChangeCharacter(CharManager.CharType.HIPHOPDOG);
            Play.Wait(1f);
            Assert.Equal(new[] { "bg_hiphop" }, PlayingLoops());

            // A gang plays gang_warning in place of the character's loop, which returns once
            // DestroyDynamicNPCByDistance(10000) clears the NPCs.
            MapEngine.Instance.AddTimeOutNPC(1);
            Play.Wait(2f);
            Assert.Equal(new[] { "gang_warning" }, PlayingLoops());
            MapEngine.Instance.DestroyDynamicNPCByDistance(10000);
            Play.Wait(2f);
            Assert.Equal(new[] { "bg_hiphop" }, PlayingLoops());

            var river = SoundRiverControl.Instance.GetComponent<AudioSource>();
            Assert.False(river.isPlaying);
            var block = UnityEngine.Object.FindObjectsOfType<BlockInfo>()
                .Where(x => x.types.Contains(BlockInfo.BlockType.RIVER)).OrderBy(x => x.transform.position.z).First();
            // A lane lies BlockSizeZ further per index in types; e.g. a block at z 351 with RIVER
            // at index 3 and a BlockSizeZ of 39 gives 351 + 3 × 39 = 468.
            float riverZ = block.transform.position.z + MapEngine.Instance.BlockSizeZ * Array.IndexOf(block.types, BlockInfo.BlockType.RIVER);
            GameMain.Instance.CurrentCharacter.transform.position = new Vector3(0, 0, riverZ - 60);
            Play.Wait(0.2f);
            Assert.True(river.isPlaying);
            Assert.Equal(0.5f, river.volume, 2);

            // The options are saved and the game restarted on the current folder so the start
            // applies them.
            FileOption.Instance.isMute = true;
            FileOption.Instance.isShadowOff = true;
            FileOption.Instance.Save();
            Play.Start(StandIn.DataFolder);
            Play.Wait(5f);
            // Muting keeps the loops playing but sets mute on every AudioSource under Sound.
            Assert.True(Sound.Instance.Mute);
            Assert.NotEmpty(PlayingLoops());
            Assert.All(Sound.Instance.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
            Assert.Equal(LightShadows.None, GameObject.Find("Directional light").GetComponent<Light>().shadows);
            var car = CarFactory.CreateCar(CarFactory.CarDir.LEFT, 0);
            Assert.False(Util.FindChild(car.transform, "shadow").gameObject.activeSelf);
        }

        [Fact]
        public void LoadingOverlayShowsTheSpinnerAndBlocksInputUntilEachKeyEnds()
        {
            Menu(hoursSinceGift: 1);
            object a = new object(), b = new object();
            // Both keys open a load; 0.1 s later the black backdrop and the spinner are drawn and
            // game touch is blocked.
            Talmeria.Up.Event.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, a);
            Talmeria.Up.Event.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, b);
            Play.Wait(0.1f);
            Assert.True(Play.Shows("bg_black"));
            Assert.True(Play.Shows("LoadingIcon_09"));
            Assert.True(UIRoot.Instance.IsGameTouchBlock);

            Play.Tap(Play.Find("play_01"));
            Assert.Equal(MainGUI.State.TOP, GameMain.Instance.mainGUI.CurState);

            // Ending key a alone keeps the overlay up because b is still open; only ending the
            // last key lifts it.
            Talmeria.Up.Event.Instance.NotifyObservers(GameMain.EventList.LOADING_END, a);
            Play.Wait(0.1f);
            Assert.True(LoadingGUI.Instance.IsLoading());
            Talmeria.Up.Event.Instance.NotifyObservers(GameMain.EventList.LOADING_END, b);
            Play.Wait(0.1f);
            Assert.False(Play.Shows("bg_black"));
            Assert.False(UIRoot.Instance.IsGameTouchBlock);

            Play.Tap(Play.Find("play_01"));
            Play.Wait(0.5f);
            Assert.NotEqual(MainGUI.State.TOP, GameMain.Instance.mainGUI.CurState);
            Assert.True(GameMain.Instance.IsGamePlay);
        }

        [Fact]
        public void WidgetsNeverFadedDrawOpaqueAndFadeInsRiseGradually()
        {
            Menu(hoursSinceGift: 1);
            GameMain.Instance.ShowCutSceneCatchHim();
            Play.Wait(0.1f);
            Assert.Equal(1f, Alpha("play_01"));
            Assert.Equal(1f, Alpha("gold"));
            Assert.Equal(1f, Alpha("cutscene-catch-EN"));

            // Play.Tap runs 0.2 s after the release, which catches the option screen's widgets mid
            // fade-in; half a second later they are opaque.
            Play.Tap(Play.Find("option_01"));
            Assert.InRange(Alpha("back_01"), 0.1f, 0.9f);
            Assert.InRange(Alpha("LANGUAGE"), 0.1f, 0.9f);
            Play.Wait(0.5f);
            Assert.Equal(1f, Alpha("back_01"));
            Assert.Equal(1f, Alpha("LANGUAGE"));
        }

        [Fact]
        public void HiddenTouchToPlayLeavesAClickAlone()
        {
            Menu(hoursSinceGift: 1);
            // A release with no press before it, while the touch-to-play widget is hidden, must
            // not count as a click.
            StandIn.PointerUp(new Vector2(270, 600));
            Assert.False(TouchToPlayGUI.Instance.UpdateGUI(false));
        }

        /// <summary>Makes a save past the tutorial (best 11, the daily gift taken that many hours ago) and starts on it.</summary>
        private static string Menu(double hoursSinceGift, float wait = 5f)
        {
            // The first start on a new folder leaves the save files that are loaded, edited and
            // saved below, then read back by the second Start on the same folder.
            string folder = Play.Start();
            Play.Wait(5f);
            FileCharacter.Instance.Load();
            FileCharacter.Instance.bestScore = 11;
            FileCharacter.Instance.Save();
            FileOption.Instance.Load();
            FileOption.Instance.lastDailyGiftTime = DateTime.Now.AddHours(-hoursSinceGift).Ticks;
            FileOption.Instance.Save();
            Play.Start(folder);
            Play.Wait(wait);
            return folder;
        }

        /// <summary>The clip names of the BGM loops playing under Sound (loops live on its children).</summary>
        private static string[] PlayingLoops() =>
            Sound.Instance.GetComponentsInChildren<AudioSource>()
                .Where(s => s.gameObject != Sound.Instance.gameObject && s.isPlaying)
                .Select(s => s.clip.name).ToArray();

        private static string BgmFor(PostEffect.EffectType t) =>
            t == PostEffect.EffectType.RAIN ? "raindrop" : t == PostEffect.EffectType.SUNSET ? "sunset" : "Clearsky";

        /// <summary>
        /// Takes the last matching draw of the frame; Last throws when none matches, which fails
        /// the test.
        /// </summary>
        private static float Alpha(string textOrTexture) =>
            StandIn.LastGUI.Last(x => x.text == textOrTexture || x.texture == textOrTexture).alpha;

        private static bool PlayButtonGrows()
        {
            float min = float.MaxValue, max = 0;
            for (int i = 0; i < 90; i++)
            {
                StandIn.Frame();
                float w = StandIn.LastGUI.Last(x => x.texture == "play_01").rect.width;
                min = Mathf.Min(min, w);
                max = Mathf.Max(max, w);
            }
            // True when the play_01 width changed at all over the 90 frames; min starts at
            // float.MaxValue so the first sample sets it.
            return max > min;
        }
    }
}
