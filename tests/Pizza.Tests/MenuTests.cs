/*
 * Drives the main menu's screens: recruiting characters, the random box, options, languages, the
 * leaderboard and achievements, sharing, quitting and purchases. Each test reaches the menu
 * through Play.ToMenu, which clears static event and score state, starts on a new or given folder,
 * skips the tutorial and drains the log. Tests tap widgets found by their text or texture in the
 * last frame. They then check singletons, the log lines the plugin classes write, such as
 * GoogleIAB and GPGSHelper calls, and the JSON text of Option.sav. Restarting with ToMenu(folder)
 * shows what a setting or record keeps across starts.
 */
using System.IO;
using System.Linq;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Assertions on this text match exact JSON fragments such as "isMute":true, so they rely
        /// on the saved key names and on no spaces around the colon.
        /// </summary>
        private static string OptionSav(string folder) => File.ReadAllText(Path.Combine(folder, "files", "Option.sav"));

        /// <summary>
        /// Counts the log lines that contain the text anywhere, so a search string needs enough of
        /// the line to rule out longer ids.
        /// </summary>
        private static int Count(System.Collections.Generic.List<string> log, string text) => log.Count(l => l.Contains(text));

        [Fact]
        public void CharacterScreenBrowsesByDragFailsToBuyAndPlaysWithAnOwnedOne()
        {
            Play.ToMenu();
            Play.Tap(Play.Find("recruit_01"));
            Play.Wait(2f);
            Assert.True(Play.Shows("Streetman"));
            Assert.True(Play.Shows("free_ch_01"));
            Assert.True(Play.Shows("random_ch_01"));
            Assert.True(Play.Shows("hot"));

            // A drag from right to left moves to the next character, Waitress, which is not owned,
            // so free_ch_01 is no longer drawn.
            Play.Drag(new Vector2(400, 400), new Vector2(100, 400));
            Play.Wait(2f);
            Assert.True(Play.Shows("Waitress"));
            Assert.False(Play.Shows("free_ch_01"));
            // Tapping text_blank_01 on the unowned Waitress asks GoogleIAB for the product named
            // after it; the log then holds a billing dialog and the character stays unowned.
            Play.Tap(Play.Find("text_blank_01"));
            var log = StandIn.TakeLog();
            Assert.Contains("GoogleIAB.purchaseProduct: waitress", log);
            Assert.Contains(log, l => l.StartsWith("Dialog") && l.Contains("Billing is not available"));
            Assert.False(CharManager.Instance.CheckKeep(CharManager.CharType.WAITRESS));

            // Three left-to-right drags, each given 1.5 s to settle, land on Cute Raccoon and its
            // gem offer.
            for (int i = 0; i < 3; i++)
            {
                Play.Drag(new Vector2(100, 400), new Vector2(300, 400));
                Play.Wait(1.5f);
            }
            Assert.True(Play.Shows("Cute Raccoon"));
            Assert.True(Play.Shows("Get more gems"));
            Assert.True(Play.Shows("+300 Gems"));

            Play.Key(KeyCode.Escape);
            Play.Wait(2f);
            Assert.False(Play.Shows("back_01"));
            Assert.True(Play.Shows("recruit_01"));

            Play.Tap(Play.Find("recruit_01"));
            Play.Wait(2f);
            // free_ch_01 on the owned Streetman starts a run with that character and closes the
            // screen.
            Play.Tap(Play.Find("free_ch_01"));
            Play.Wait(1f);
            Assert.True(GameMain.Instance.IsGamePlay);
            Assert.Equal(CharManager.CharType.STREETMAN, CharManager.Instance.CurChar);
            Assert.False(Play.Shows("back_01"));
        }

        [Fact]
        public void RandomBoxButtonOpensTheBoxOnlyWithAHundredGold()
        {
            Play.ToMenu();
            // At 99 gold the box button is drawn as random_ch_02, and a tap on it leaves the
            // screen on Streetman with no box.
            GameMain.Instance.Gold = 99;
            Play.Tap(Play.Find("recruit_01"));
            Play.Wait(2f);
            Play.Tap(Play.Find("random_ch_02"));
            Play.Wait(1f);
            Assert.True(Play.Shows("Streetman"));
            Assert.False(Play.Shows("100_01"));

            Play.Tap(Play.Find("back_01"));
            Play.Wait(2f);
            // At 100 gold random_ch_01 is drawn instead, and tapping it opens the box view: 100_01
            // is drawn and Streetman no longer is.
            GameMain.Instance.Gold = 100;
            Play.Tap(Play.Find("recruit_01"));
            Play.Wait(2f);
            Play.Tap(Play.Find("random_ch_01"));
            Play.Wait(2f);
            Assert.False(Play.Shows("Streetman"));
            Assert.True(Play.Shows("100_01"));
        }

        [Fact]
        public void BackOrGetGiftDuringTheOpeningFadesKeepsTheFilterAndThrowsNothing()
        {
            Play.ToMenu();
            GameMain.Instance.postEffect.SetFilter(PostEffect.EffectType.RAIN);
            // Escape straight after the tap, without a wait, backs out while the screen is still
            // opening; the RAIN filter must survive it.
            Play.Tap(Play.Find("recruit_01"));
            Play.Key(KeyCode.Escape);
            Play.Wait(2f);
            Assert.Equal(PostEffect.EffectType.RAIN, GameMain.Instance.postEffect.GetCurFilter());

            Play.Tap(Play.Find("recruit_01"));
            Play.Wait(2f);
            // Right after the box opens get_gift_01 is not yet drawn; Escape in that window must
            // also keep the filter and return to the menu.
            Play.Tap(Play.Find("random_ch_01"));
            Assert.False(Play.Shows("get_gift_01"));
            Play.Key(KeyCode.Escape);
            Play.Wait(2f);
            Assert.Equal(PostEffect.EffectType.RAIN, GameMain.Instance.postEffect.GetCurFilter());
            Assert.True(Play.Shows("recruit_01"));

            MainGUI.Instance.ShowRandomBoxPopup();
            Play.Wait(1.5f);
            Play.Tap(Play.Find("back_01"));
            Play.Wait(1.5f);
            // In FREE_COMMON mode get_gift_01 is tapped only 0.4 s in, during the opening, and
            // must log no exception and stay drawn.
            MainGUI.Instance.ShowRandomBoxPopup(RandomBoxGUI.RandomBoxMode.FREE_COMMON);
            Play.Wait(0.4f);
            Play.Tap(Play.Find("get_gift_01"));
            Play.Wait(1f);
            Assert.DoesNotContain(StandIn.TakeLog(), l => l.StartsWith("Exception"));
            Assert.True(Play.Shows("get_gift_01"));
        }

        [Fact]
        public void PreviewPopupsShowANewCharacterInPlaceOfTheOldAndSkipAFlipWhileHidden()
        {
            Play.ToMenu();
            // Counts the RotateTransform objects before any preview, as the baseline each popup
            // must return to.
            int previews = Object.FindObjectsOfType<RotateTransform>().Length;
            MainGUI.Instance.ShowBuyCharacter(CharManager.CharType.WAITRESS, false);
            Play.Wait(0.5f);
            // Showing BIKER in the open popup replaces the WAITRESS preview; four seconds later
            // the popup has closed and no preview is left over.
            MainGUI.Instance.popupBuyCharacter.ShowCharacter(CharManager.CharType.BIKER);
            Play.Wait(4f);
            Assert.False(MainGUI.Instance.popupBuyCharacter.IsShow());
            Assert.Equal(previews, Object.FindObjectsOfType<RotateTransform>().Length);

            MainGUI.Instance.ShowExpCharacter(CharManager.CharType.WAITRESS, CharManager.CharType.BIKER, CharManager.CharType.CLOWN);
            Play.Wait(0.5f);
            // The three-character popup is hidden and then the screen flips to landscape, which
            // must raise no exception and leave no extra preview.
            MainGUI.Instance.popupExpCharacter.SetShow(false);
            Play.Wait(0.5f);
            StandIn.SetScreen(960, 540);
            Play.Wait(0.5f);
            Assert.DoesNotContain(StandIn.TakeLog(), l => l.StartsWith("Exception"));
            Assert.Equal(previews, Object.FindObjectsOfType<RotateTransform>().Length);
        }

        [Fact]
        public void OptionsAreSavedToOptionSavAndReadBackAtTheNextStart()
        {
            string folder = Play.ToMenu();
            Play.Tap(Play.Find("option_01"));
            Play.Wait(2f);
            // Each toggle flips its texture to the opposite state, and Kor_01 switches the
            // language label to its Korean text.
            Play.Tap(Play.Find("mute_off_01"));
            Play.Tap(Play.Find("shadow_on_01"));
            Play.Tap(Play.Find("bettery_off_01"));
            Play.Tap(Play.Find("Kor_01"));
            Play.Wait(0.5f);
            Assert.True(Play.Shows("mute_on_01"));
            Assert.True(Play.Shows("shadow_off_01"));
            Assert.True(Play.Shows("bettery_on_01"));
            Assert.True(Play.Shows("언어"));
            // Every change is already written to Option.sav before the option screen closes.
            string sav = OptionSav(folder);
            Assert.Contains("\"language\":\"KOREAN\"", sav);
            Assert.Contains("\"isMute\":true", sav);
            Assert.Contains("\"isShadowOff\":true", sav);
            Assert.Contains("\"isBatterySave\":true", sav);
            Play.Key(KeyCode.Escape);
            Play.Wait(2f);
            Assert.False(Play.Shows("back_01"));
            Assert.False(Play.Shows("Are you sure you want to quit?"));

            // vSyncCount is set to 1 before restarting, so the expected 2 has to come from the
            // start applying the saved battery saving.
            QualitySettings.vSyncCount = 1;
            Play.ToMenu(folder);
            Assert.Equal(FontManager.Language.KOREAN, FontManager.Instance.CurrentLanguage);
            Assert.True(Sound.Instance.Mute);
            Assert.True(GameMain.Instance.IsShadowOff);
            Assert.Equal(2, QualitySettings.vSyncCount);
            Play.Tap(Play.Find("option_01"));
            Play.Wait(2f);
            Assert.True(Play.Shows("mute_on_01"));
            // Turning mute back off and leaving by back_01 saves isMute as false.
            Play.Tap(Play.Find("mute_on_01"));
            Play.Tap(Play.Find("back_01"));
            Play.Wait(2f);
            Assert.False(Play.Shows("back_01"));
            Assert.Contains("\"isMute\":false", OptionSav(folder));
        }

        [Fact]
        public void EveryLanguageButtonSwitchesTextsFontsAndCutScenes()
        {
            Play.ToMenu();
            Play.Tap(Play.Find("option_01"));
            Play.Wait(2f);
            // One button per language; each tap is followed by a read of the language label's
            // text.
            string[] buttons = { "eng_01", "ger_01", "indonesia_01", "jpn_01", "Kor_01", "rus_01", "spn_01", "por_01", "fr_01", "tr_01", "zh_01" };
            var texts = new System.Collections.Generic.HashSet<string>();
            foreach (string b in buttons)
            {
                Play.Tap(Play.Find(b));
                // The "language" label sits above the flag rows at the label's rect.
                texts.Add(StandIn.LastGUI.Last(d => d.Kind == "label" && d.rect.x == 40).text);
            }
            // Eleven distinct texts mean each language draws its own label, and zh_01, tapped
            // last, leaves CHINESE active.
            Assert.Equal(11, texts.Count);
            Assert.Equal(FontManager.Language.CHINESE, FontManager.Instance.CurrentLanguage);

            Play.Tap(Play.Find("Kor_01"));
            Assert.Equal("KoreanATR", FontManager.Instance.GetStyle(FontManager.Styles.NORMAL_TEXT).font.name);
            Play.Tap(Play.Find("eng_01"));
            Assert.Equal("Barthowheel Regular", FontManager.Instance.GetStyle(FontManager.Styles.NORMAL_TEXT).font.name);
            // French also swaps the catch cut scene to its FR texture, drawn after one frame.
            Play.Tap(Play.Find("fr_01"));
            MainGUI.Instance.csCatchHim.SetShow(true);
            StandIn.Frame();
            Assert.True(Play.Shows("cutscene-catch-FR"));
        }

        [Fact]
        public void LeaderboardSignsInReportsTheBestScoreAndShowsTheBoard()
        {
            Play.ToMenu();
            // The start signs in, so sign-in is turned off here to make rank_01 authenticate
            // first.
            Assert.True(Social.localUser.authenticated);
            Social.localUser.authenticated = false;
            GameMain.Instance.TopScore = 42;
            Play.Tap(Play.Find("rank_01"));
            var log = StandIn.TakeLog().Where(l => l.StartsWith("GPGSHelper")).ToList();
            // Order matters: sign in, report TopScore 42 to the leaderboard id, then show the
            // board; the score also lands in GPGSHelper.Scores.
            Assert.Equal(new[] { "GPGSHelper.Authenticate", "GPGSHelper.ReportScore: YOUR_LEADERBOARD_ID 42", "GPGSHelper.ShowLeaderboardUI" }, log);
            Assert.Equal(42, GPGSHelper.Scores["YOUR_LEADERBOARD_ID"]);
        }

        [Fact]
        public void AchievementsButtonReportsReachedTiersOnceThenShowsTheBoard()
        {
            string folder = Play.ToMenu();
            // With 60 deliveries at once, the 50 and 25 tiers are reported, highest first, both at
            // progress 100, before the board opens.
            Achievement.Instance.pizzaDeliveryOnce = 60;
            Play.Tap(Play.Find("achievements_01"));
            var log = StandIn.TakeLog().Where(l => l.StartsWith("GPGSHelper")).ToList();
            Assert.Equal(new[] { "GPGSHelper.ReportProgress: YOUR_ACHIEVEMENT_ID_DELIVER_50 100", "GPGSHelper.ReportProgress: YOUR_ACHIEVEMENT_ID_DELIVER_25 100", "GPGSHelper.ShowAchievementsUI" }, log);
            Assert.Contains("\"successDelivery_50\":true", OptionSav(folder));

            // After a restart on the same folder the saved tiers are not reported again; the
            // button only opens the board.
            Play.ToMenu(folder);
            Play.Tap(Play.Find("achievements_01"));
            log = StandIn.TakeLog().Where(l => l.StartsWith("GPGSHelper")).ToList();
            Assert.Equal(new[] { "GPGSHelper.ShowAchievementsUI" }, log);
        }

        [Fact]
        public void UnlockTiersAreReportedAtOneFiveAndTwentyEachOnce()
        {
            string folder = Play.ToMenu();
            for (int i = 1; i <= 20; i++)
            {
                // Each call adds one unlock and drains its own log, so a tier report is checked
                // against the exact call that triggered it.
                Achievement.Instance.SetAchievement(Achievement.ACHIEVEMENT.UNLOCK_CHARACTER);
                var log = StandIn.TakeLog();
                // The trailing space keeps "UNLOCK_CHARACTER_1 " from matching a longer id that
                // starts the same way, such as one ending in _10.
                Assert.Equal(i == 1 ? 1 : 0, Count(log, "UNLOCK_CHARACTER_1 "));
                Assert.Equal(i == 5 ? 1 : 0, Count(log, "UNLOCK_CHARACTER_5 "));
                Assert.Equal(i == 20 ? 1 : 0, Count(log, "UNLOCK_CHARACTER_20 "));
            }
            // After 20 calls both the count and the top tier flag are saved.
            string sav = OptionSav(folder);
            Assert.Contains("\"characterUnlockCount\":20", sav);
            Assert.Contains("\"successUnlockChar_20\":true", sav);
        }

        [Fact]
        public void DeliveryTiersAreReportedFromTheHighestAndNeverTwice()
        {
            Play.ToMenu();
            // Tiers go highest first and never twice: 60 reports 50 and 25, 300 then adds only 300
            // and 150, and 10 reports nothing.
            Achievement.Instance.SetAchievement(Achievement.ACHIEVEMENT.PIZZA_DELIVERY, 60);
            Achievement.Instance.SetAchievement(Achievement.ACHIEVEMENT.PIZZA_DELIVERY, 300);
            Achievement.Instance.SetAchievement(Achievement.ACHIEVEMENT.PIZZA_DELIVERY, 10);
            // A line reads "GPGSHelper.ReportProgress: <id> 100", so the second space-separated
            // field is the id.
            var log = StandIn.TakeLog().Where(l => l.StartsWith("GPGSHelper.ReportProgress")).Select(l => l.Split(' ')[1]).ToList();
            Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_DELIVER_50", "YOUR_ACHIEVEMENT_ID_DELIVER_25", "YOUR_ACHIEVEMENT_ID_DELIVER_300", "YOUR_ACHIEVEMENT_ID_DELIVER_150" }, log);
            // The stored count keeps the highest value, 300, not the last one, 10.
            Assert.Equal(300, Achievement.Instance.pizzaDeliveryOnce);
        }

        [Fact]
        public void ScorePunchAndGangAchievementsAreReportedOnceAndRememberedAcrossStarts()
        {
            string folder = Play.ToMenu();
            GooglePlayManager.Instance.QueueAchi(GPGSIds.achievement_punch_pig);
            GooglePlayManager.Instance.QueueAchi(GPGSIds.achievement_punch_pig);
            GooglePlayManager.Instance.QueueAchi(GPGSIds.achievement_gangnam_pig);
            GooglePlayManager.Instance.QueueAchi(GPGSIds.achievement_fatty_piggy);
            Play.Wait(2f);
            var log = StandIn.TakeLog();
            Assert.Equal(1, Count(log, "ReportProgress: achievement_punch_pig"));
            Assert.Equal(1, Count(log, "ReportProgress: achievement_gangnam_pig"));
            Assert.Equal(1, Count(log, "ReportProgress: achievement_fatty_piggy"));
            Assert.Contains("achievement_gangnam_pig", OptionSav(folder));

            // Reported ids are saved in Option.sav, so after a restart queueing punch_pig again
            // reports nothing.
            Play.ToMenu(folder);
            GooglePlayManager.Instance.QueueAchi(GPGSIds.achievement_punch_pig);
            Play.Wait(1f);
            Assert.Equal(0, Count(StandIn.TakeLog(), "ReportProgress"));
        }

        [Fact]
        public void ShareWritesTheFramedShotAndHandsItToTheShareSheetWithTheBestScore()
        {
            string folder = Play.ToMenu();
            Assert.True(Play.Shows("share_02"));
            FileOption.Instance.beginnerProgress = 1;
            Play.Tap(Play.Find("play_01"));
            Play.Wait(3f);
            Play.UntilDeath();
            // Waits up to 30 × 0.5 s = 15 s for share_01 to appear after the death.
            for (int i = 0; i < 30 && !Play.Shows("share_01"); i++)
            {
                Play.Wait(0.5f);
            }
            // The buttons ignore taps while they slide back in.
            Play.Wait(2f);
            // Drains the log so the share line found below comes from this tap.
            StandIn.TakeLog();
            Play.Tap(Play.Find("share_01"));
            Play.Wait(1f);

            string shot = Path.Combine(folder, "files", "cheesy_shot.jpg");
            // The shot file must exist with more than 100 bytes, and the share line must carry the
            // best score text and end with the shot's path.
            Assert.True(new FileInfo(shot).Length > 100);
            Assert.Contains(StandIn.TakeLog(), l => l.StartsWith("ShareIntent.Share: ")
                && l.Contains("My best score is " + GameMain.Instance.TopScore + ".") && l.EndsWith(shot));
        }

        [Fact]
        public void MoreGamesShowsTheAdServicesApps()
        {
            Play.ToMenu();
            Play.Tap(Play.Find("moregame_01"));
            Assert.Contains("ChartBoostManager.ShowMoreApps", StandIn.TakeLog());
        }

        [Fact]
        public void EscapeOnTheMenuOpensQuitWhichStopsTimeAndNoOrEscapeGoesBackAndYesQuits()
        {
            Play.ToMenu();
            Play.Key(KeyCode.Escape);
            Assert.True(Play.Shows("Are you sure you want to quit?"));
            // The quit dialog stops game time.
            Assert.Equal(0f, Time.timeScale);
            // The buttons ignore taps while they fade in.
            Play.Wait(1f);
            // Cancel_01 closes the dialog and restores timeScale to 1.
            Play.Tap(Play.Find("Cancel_01"));
            Play.Wait(1.5f);
            Assert.False(Play.Shows("Are you sure you want to quit?"));
            Assert.Equal(1f, Time.timeScale);

            Play.Key(KeyCode.Escape);
            Play.Wait(1f);
            Play.Key(KeyCode.Escape);
            Play.Wait(1.5f);
            Assert.False(Play.Shows("Are you sure you want to quit?"));
            Assert.Equal(1f, Time.timeScale);
            Assert.False(StandIn.QuitRequested);

            Play.Key(KeyCode.Escape);
            Play.Wait(1f);
            // Check_01 requests the quit at once, without a wait.
            Play.Tap(Play.Find("Check_01"));
            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void PurchasesFailRestoreNothingAndOnlyARecordedPurchaseUnlocksAndIsSaved()
        {
            string folder = Play.ToMenu();
            Assert.DoesNotContain(CharManager.Instance.GetCharInfo(), c => c.keep && c.route != CharManager.CharGetInfo.GetRoute.FREE);
            int owned = CharManager.Instance.GetCharInfo().Count(c => c.keep);
            Play.Tap(Play.Find("option_01"));
            Play.Wait(2f);
            // Restore queries the inventory for package01 but, with nothing recorded, unlocks
            // nothing.
            Play.Tap(Play.Find("restore_01"));
            Assert.Contains(StandIn.TakeLog(), l => l.StartsWith("GoogleIAB.queryInventory: package01"));
            Assert.Equal(owned, CharManager.Instance.GetCharInfo().Count(c => c.keep));
            Play.Tap(Play.Find("back_01"));
            Play.Wait(2f);

            Play.Tap(Play.Find("recruit_01"));
            Play.Wait(2f);
            Assert.False(CharManager.Instance.CheckKeep(CharManager.CharType.CUTERACCOON));
            // A recorded package01 purchase unlocks CUTERACCOON, raises gold to 400 and marks the
            // character new in FileCharacter.
            GoogleIAB.RecordPurchaseForTest("package01");
            Assert.True(CharManager.Instance.CheckKeep(CharManager.CharType.CUTERACCOON));
            Assert.Equal(400, GameMain.Instance.Gold);
            Assert.True(FileCharacter.Instance.ExistsNew("CUTERACCOON"));

            // After a restart the unlock and the gold persist, the first GetCharInfo entry is
            // kept, and two more characters are kept than at first.
            Play.ToMenu(folder);
            Assert.True(CharManager.Instance.CheckKeep(CharManager.CharType.CUTERACCOON));
            Assert.True(CharManager.Instance.GetCharInfo()[0].keep);
            Assert.Equal(400, GameMain.Instance.Gold);
            Assert.Equal(owned + 2, CharManager.Instance.GetCharInfo().Count(c => c.keep));
        }

        [Fact]
        public void OnPurchasedGivesGoldOnlyForANewPackageAndMatchesLowerCaseIdsOnly()
        {
            Play.ToMenu();
            // A lower-case product id unlocks WAITRESS, gives 100 gold, and counts one unlock and
            // one likeUsStep.
            CharManager.Instance.OnPurchased("waitress");
            Assert.True(CharManager.Instance.CheckKeep(CharManager.CharType.WAITRESS));
            Assert.Equal(100, GameMain.Instance.Gold);
            Assert.Equal(1, Achievement.Instance.unlockCharCount);
            Assert.Equal(1, FileOption.Instance.likeUsStep);

            // Ids match case-sensitively: PACKAGE02 unlocks nothing.
            CharManager.Instance.OnPurchased("PACKAGE02");
            Assert.False(CharManager.Instance.CheckKeep(CharManager.CharType.HIPHOPDOG));
            // package02 twice grants HIPHOPDOG and its gold once: 100 + 300 = 400, where a second
            // grant would give 700, and unlockCharCount rises only to 2.
            CharManager.Instance.OnPurchased("package02");
            CharManager.Instance.OnPurchased("package02");
            Assert.True(CharManager.Instance.CheckKeep(CharManager.CharType.HIPHOPDOG));
            Assert.Equal(400, GameMain.Instance.Gold);
            Assert.Equal(2, Achievement.Instance.unlockCharCount);
        }
    }
}
