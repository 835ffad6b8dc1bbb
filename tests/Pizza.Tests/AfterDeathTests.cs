/*
 * Xunit tests that play the game from the main menu and check what follows a run's death: the
 * screenshot and first gift, gift boxes, the reward panel, the random box, trial characters,
 * cut-scenes and character talk, the free gift timer, the like-us slot and queued achievements.
 * Each test starts with Play.ToMenu, then drives the game only by taps and timed waits. It checks
 * state on the game's singletons, on what StandIn records as drawn or logged, and in
 * files/Option.sav under the folder ToMenu returns. The private helpers at the end share the
 * death, trial and free-draw flows. Collisions are sent by hand, because the plain physics never
 * produces them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Pizza.Tests
{
    public class AfterDeathTests
    {
        [Fact]
        public void FirstDeathShowsTheScreenshotThenTheFirstGiftWhichGivesACommonCharacter()
        {
            string folder = Play.ToMenu();
            PlayUntilDeath();

            // Waits are polled with 5-second limits: the screenshot must appear first, then the
            // first gift, and the back button must not be offered on it.
            Assert.True(Play.WaitFor(() => Play.Shows("ScreenShot"), 5f));
            Assert.True(Play.WaitFor(() => Play.Shows("First Gift"), 5f));
            Assert.False(Play.Shows("back_01"));

            Play.Wait(1.5f);
            Play.Tap(Play.Find("get_gift_01"));
            Play.Wait(3f);

            var common = CharManager.Instance.GetCommonCharacters();
            // Exactly one common character should be in the save file after the gift; its display
            // name must be on screen.
            var got = common.Where(c => FileCharacter.Instance.Exists(c.ToString())).ToList();
            Assert.Single(got);
            Assert.True(Play.Shows(CharManager.Instance.GetCharInfo()[CharManager.Instance.GetCharIndex(got[0])].charName));
            // The gift step is recorded in the saved options as beginnerProgress 1.
            Assert.Contains("\"beginnerProgress\":1", File.ReadAllText(Path.Combine(folder, "files", "Option.sav")));

            Play.Tap(Play.Find("play_01"));
            Play.Wait(2f);
            Assert.Equal(got[0], CharManager.Instance.CurChar);
            Assert.True(GameMain.Instance.IsGamePlay);
        }

        [Fact]
        public void AGiftBoxPickedInTheRunIsGrantedAtDeathWithItsPopupBeforeTheFirstGift()
        {
            Play.ToMenu();
            Play.Tap(Play.Find("play_01"));
            Play.Wait(3f);
            // Plain physics sends no collisions: the message a gift box's collider would send.
            var box = new GameObject("gift") { tag = TagManager.GetTagStr(TagManager.Tag.CharIcon) };
            var col = new Collision();
            // Collision.gameObject has an internal setter, so the test sets it by reflection; the
            // box's tag is the one the character's OnCollisionEnter is given to react to.
            typeof(Collision).GetProperty("gameObject").SetValue(col, box);
            GameMain.Instance.CurrentCharacter.SendMessage("OnCollisionEnter", col);
            // Up to 60 taps 0.3 s apart, about 18 s of play, leave time for the runner to die.
            for (int i = 0; i < 60 && !GameMain.Instance.CurrentCharBase.IsDeath(); i++)
            {
                Play.Tap(new Vector2(270, 400));
                Play.Wait(0.3f);
            }

            // The character popup for the picked box must come up within 5 s of death, before the
            // first gift replaces it.
            Assert.True(Play.WaitFor(() => MainGUI.Instance.popupGetCharacter != null && MainGUI.Instance.popupGetCharacter.IsShow(), 5f));
            var got = CharManager.Instance.GetInGameChars().Where(c => FileCharacter.Instance.Exists(c.ToString())).ToList();
            Assert.Single(got);
            Assert.True(CharManager.Instance.DoesHave(got[0]));
            Play.Wait(0.5f);
            Assert.True(Play.Shows(CharManager.Instance.GetCharInfo()[CharManager.Instance.GetCharIndex(got[0])].charName));
            Assert.False(Play.Shows("First Gift"));

            Assert.True(Play.WaitFor(() => Play.Shows("First Gift"), 5f));
            Assert.False(MainGUI.Instance.popupGetCharacter.IsShow());
        }

        [Fact]
        public void RewardPanelGivesTheFreeGiftOpensTheStoreOnceAndEarnsGold()
        {
            string folder = Play.ToMenu();
            // With beginnerProgress at 3 and the last free gift at tick 0, far in the past, the
            // panel after death should offer the free gift and rate us.
            FileOption.Instance.beginnerProgress = 3;
            FileOption.Instance.lastFreeGiftTime = 0;
            RewardGUI.isFreeGiftTaken = true;
            PlayUntilDeath();
            Assert.True(Play.WaitFor(() => Play.Shows("freegift_01"), 8f));
            Assert.True(Play.Shows("rateus_01"));

            int gold = GameMain.Instance.Gold;
            Play.Tap(Play.Find("freegift_01"));
            // The free gift adds between 30 and 99 gold, and then can't be taken again.
            Assert.InRange(GameMain.Instance.Gold - gold, 30, 99);
            Assert.False(MainGUI.Instance.popupReward.CanRecvFreeGift());
            Assert.False(Play.Shows("freegift_01"));

            // The result is discarded; only the next TakeLog is checked for the store link opened
            // by the tap.
            StandIn.TakeLog();
            Play.Tap(Play.Find("rateus_01"));
            Assert.Contains(StandIn.TakeLog(), l => l.Contains("OpenURL") && l.Contains("play.google.com"));
            Assert.Contains("\"isWriteReview\":true", File.ReadAllText(Path.Combine(folder, "files", "Option.sav")));

            // Earn shares the slot with Rate us; Rate us is gone for good now, so the next panel offers Earn.
            MainGUI.Instance.popupReward.HideReward();
            MainGUI.Instance.ShowRewardPopup();
            Play.Wait(0.5f);
            gold = GameMain.Instance.Gold;
            Play.Tap(Play.Find("earn_01"));
            // Earn pays exactly 20 gold once; AvailEarn is false afterwards.
            Assert.Equal(gold + 20, GameMain.Instance.Gold);
            Assert.False(GameMain.Instance.AvailEarn());
        }

        [Fact]
        public void RandomBoxDrawsACommonCharacterForHundredGoldAndPlaysWithIt()
        {
            Play.ToMenu();
            // 100 gold is exactly one draw, so the balance must end at 0.
            GameMain.Instance.Gold = 100;
            MainGUI.Instance.ShowRandomBoxPopup();
            Play.Wait(1.5f);
            Play.Tap(Play.Find("100_01"));
            Play.Wait(3f);

            Assert.Equal(0, GameMain.Instance.Gold);
            var drawn = CharManager.Instance.GetCommonCharacters().Single(c => FileCharacter.Instance.Exists(c.ToString()));
            Assert.True(CharManager.Instance.DoesHave(drawn));
            // The draw gave a character not owned before, so no redraw button is offered.
            Assert.False(Play.Shows("ch_reload_01"));

            Play.Tap(Play.Find("play_01"));
            Play.Wait(2f);
            Assert.Equal(drawn, CharManager.Instance.CurChar);
            Assert.True(GameMain.Instance.IsGamePlay);
        }

        [Fact]
        public void TrialGivesFivePlaysWithTheLastChanceThenTheOldCharacterReturns()
        {
            Play.ToMenu();
            // With beginnerProgress at 2, the death panel is expected to offer a trial character,
            // whose button texture is drawn three times in the last frame.
            FileOption.Instance.beginnerProgress = 2;
            PlayUntilDeath();
            Assert.True(Play.WaitFor(() => Play.Shows("term_ch_01"), 8f));
            Play.Wait(0.5f);
            Assert.Equal(3, StandIn.LastGUI.Count(d => d.texture == "term_ch_01"));

            Play.Tap(Play.Find("term_ch_01"));
            Play.Wait(2f);
            CharManager.CharType trial = CharManager.Instance.CurChar;
            Assert.False(CharManager.Instance.DoesHave(trial));
            Assert.Equal("STREETMAN", FileCharacter.Instance.oldCharacter);
            // After the first trial game, 4 plays remain and the previous character, STREETMAN, is
            // remembered as the one to return.
            Assert.Equal(4, FileCharacter.Instance.expCharCount);
            Assert.True(GameMain.Instance.IsGamePlay);

            // Each new game uses a play; the fifth shows "last chance", the sixth brings the old one back.
            for (int play = 2; play <= 6; play++)
            {
                // Plays 2 to 5 keep the trial character and the death at the end of play 5 shows
                // the last-chance text; play 6 starts with STREETMAN again and the count has
                // reached 0.
                DieAndCloseThePopups(play == 6);
                Play.Tap(Play.Find("play_01"));
                Play.Wait(2f);
                Assert.Equal(play == 6 ? CharManager.CharType.STREETMAN : trial, CharManager.Instance.CurChar);
            }
            Assert.Equal(0, FileCharacter.Instance.expCharCount);
        }

        [Fact]
        public void CutScenesSlideInOncePerFiveSecondsAndCharactersTalkFromTheTable()
        {
            Play.ToMenu();
            Play.Tap(Play.Find("play_01"));
            // The run cut-scene must appear within 10 s of starting and slide out within 3 s.
            Assert.True(Play.WaitFor(() => Play.Shows("cutscene-run-EN"), 10f));
            Assert.True(Play.WaitFor(() => !Play.Shows("cutscene-run-EN"), 3f));

            // Run-away was shown moments ago, so asking again must not show it; thanks and catch,
            // not yet shown, both must appear.
            GameMain.Instance.ShowCutSceneRunAway();
            Play.Wait(0.5f);
            Assert.False(Play.Shows("cutscene-run-EN"));
            GameMain.Instance.ShowCutSceneThanks();
            GameMain.Instance.ShowCutSceneCatchHim();
            Play.Wait(0.5f);
            Assert.True(Play.Shows("cutscene-thankyou-EN"));
            Assert.True(Play.Shows("cutscene-catch-EN"));

            var player = GameMain.Instance.CurrentCharacter;
            var lines = TableTalk.Instance.GetData(player.GetComponent<CharBase>().MyInfo.charType.ToString()).BASIC;
            // The runner's Talk text is polled for up to 20 s and must be one of the BASIC lines
            // the talk table gives for its character type.
            Assert.True(Play.WaitFor(() => Talk(player) != "", 20f));
            Assert.Contains(Talk(player), lines);
        }

        [Fact]
        public void FreeGiftIsReadyThreeHoursAfterTheLastOneAndTheCountdownShowsMeanwhile()
        {
            Play.ToMenu();
            var reward = new RewardGUI();
            UIRoot.Instance.AddChild(reward, -99);
            long hours3 = TimeSpan.FromHours(3).Ticks;

            // 30 s short of three hours the gift isn't ready; exactly three hours after it is.
            FileOption.Instance.lastFreeGiftTime = DateTime.Now.Ticks - hours3 + TimeSpan.FromSeconds(30).Ticks;
            Assert.False(reward.CanRecvFreeGift());
            FileOption.Instance.lastFreeGiftTime = DateTime.Now.Ticks - hours3;
            Assert.True(reward.CanRecvFreeGift());

            // Without the box on offer, the third slot shows the countdown while no gift is ready.
            FileOption.Instance.lastFreeGiftTime = DateTime.Now.Ticks - TimeSpan.FromMinutes(59).Ticks;
            // Gift taken 59 min ago leaves 3 h − 59 min = 2 h 1 min; a few seconds pass before
            // drawing, so either 2h 1m or 2h 0m is accepted.
            reward.ShowReward(false, false, false);
            Play.Wait(0.3f);
            Assert.True(Play.Shows("FREE GIFT IN 2h 0m") || Play.Shows("FREE GIFT IN 2h 1m"));
        }

        [Fact]
        public void LikeUsHasTheThirdSlotToItselfOnTheThirdPanelOpensThePageAndLeavesTheSlot()
        {
            string folder = Play.ToMenu();
            var reward = new RewardGUI();
            UIRoot.Instance.AddChild(reward, -99);
            FileOption.Instance.lastFreeGiftTime = DateTime.Now.Ticks;
            FileOption.Instance.likeUsStep = 1;
            // Box, countdown, like, then again: the third slot holds one of them at a time.
            for (int i = 0; i < 6; i++)
            {
                // Box offered on passes 0 and 3; on each pass exactly one of box, countdown and
                // like button must show.
                reward.ShowReward(false, false, i % 3 == 0);
                Play.Wait(0.5f);
                bool countdown = StandIn.LastGUI.Any(d => d.text != null && d.text.StartsWith("FREE GIFT IN"));
                Assert.Equal(1, new[] { Play.Shows("random_ch_01"), countdown, Play.Shows("like_01") }.Count(b => b));
            }

            StandIn.TakeLog();
            Play.Tap(Play.Find("like_01"));
            Assert.Contains(StandIn.TakeLog(), l => l.Contains("OpenURL") && l.Contains("facebook"));
            // Tapping like opens the Facebook page and moves likeUsStep from 1 to 2 in the saved
            // options; the slot no longer shows it.
            Assert.Contains("\"likeUsStep\":2", File.ReadAllText(Path.Combine(folder, "files", "Option.sav")));
            Assert.False(Play.Shows("like_01"));
            Assert.False(Play.Shows("FACEBOOK"));
        }

        [Fact]
        public void AQueuedAchievementIsSentOnlySignedInAndSavedAsCompleteOnceReported()
        {
            Play.ToMenu();
            string id = GPGSIds.achievement_fatty_piggy;
            // Signed out, the queued achievement is neither reported nor saved as complete; once
            // signed in and queued again, it is reported at 100 and saved.
            Social.localUser.authenticated = false;
            GooglePlayManager.Instance.QueueAchi(id);
            Play.Wait(1f);
            Assert.False(GPGSHelper.AchievementProgress.ContainsKey(id));
            Assert.False(FileOption.Instance.IsContainsCompleteAchievement(id));

            Social.localUser.authenticated = true;
            GooglePlayManager.Instance.QueueAchi(id);
            Play.Wait(1f);
            Assert.Equal(100, GPGSHelper.AchievementProgress[id]);
            Assert.True(FileOption.Instance.IsContainsCompleteAchievement(id));
        }

        [Fact]
        public void FirstGiftPicksTheLastLockedCommonAndStillEndsWhenEveryCommonIsOwned()
        {
            Play.ToMenu();
            var commons = CharManager.Instance.GetCommonCharacters();
            CharManager.CharType last = commons[commons.Count - 1];
            // Owning every common but the last leaves the last as the only locked one, so the free
            // draw must give it.
            foreach (var c in commons.Where(c => c != last)) Own(c);

            Assert.Equal(last, DrawFreeCommon());

            // With every common owned, the free draw must still finish and give some common.
            Own(last);
            Assert.Contains(DrawFreeCommon(), commons);
        }

        [Fact]
        public void ADuplicateDrawOffersTwoVideoRedrawsAtMostAndBackCloses()
        {
            Play.ToMenu();
            // Every common is owned, so the 100-gold draw is a duplicate and offers redraws.
            foreach (var c in CharManager.Instance.GetCommonCharacters()) Own(c);
            GameMain.Instance.Gold = 100;
            MainGUI.Instance.ShowRandomBoxPopup();
            Play.Wait(1.5f);
            Play.Tap(Play.Find("100_01"));
            Play.Wait(3f);

            // The first label drawn is read as the drawn character's name; two redraws follow,
            // then the button must be gone.
            var drawn = new List<string> { StandIn.LastGUI.First(d => d.Kind == "label").text };
            for (int i = 0; i < 2; i++)
            {
                Assert.True(Play.Shows("ch_reload_01"));
                Play.Tap(Play.Find("ch_reload_01"));
                Play.Wait(3f);
                drawn.Add(StandIn.LastGUI.First(d => d.Kind == "label").text);
            }
            Assert.False(Play.Shows("ch_reload_01"));
            // Over three draws at least two names must differ; the message lists them if not.
            Assert.True(drawn.Distinct().Count() > 1, string.Join(", ", drawn));
            Assert.Equal(0, GameMain.Instance.Gold);

            Play.Tap(Play.Find("back_01"));
            Play.Wait(1.5f);
            Assert.False(MainGUI.Instance.popupRandomBox.IsShow());
            Assert.True(Play.Shows("play_01"));
        }

        // Taps Play and hops forward until the runner dies (a river row).
        private static void PlayUntilDeath()
        {
            // Waits 3 s after Play before the runner is driven to death.
            Play.Tap(Play.Find("play_01"));
            Play.Wait(3f);
            Play.UntilDeath();
        }

        // Dies on a trial character and closes the buy popup (which must say "last chance" on the
        // last play) and the reward panel's wait.
        private static void DieAndCloseThePopups(bool lastChance)
        {
            Play.UntilDeath();
            // The buy popup must show within 6 s of death; the last-chance text must be there only
            // when lastChance is set.
            Assert.True(Play.WaitFor(() => MainGUI.Instance.popupBuyCharacter != null && MainGUI.Instance.popupBuyCharacter.IsShow(), 6f));
            Play.Wait(0.5f);
            Assert.Equal(lastChance, Play.Shows("Last chance to try"));
            // Returns only after the popup has closed and Play is back on screen, so the caller
            // can tap it.
            Assert.True(Play.WaitFor(() => Play.Shows("play_01") && !MainGUI.Instance.popupBuyCharacter.IsShow(), 6f));
            Play.Wait(1f);
        }

        private static CharManager.CharType DrawFreeCommon()
        {
            // Opens the box in free-common mode, takes the gift, reads the drawn name from the
            // first label and closes with back.
            MainGUI.Instance.ShowRandomBoxPopup(RandomBoxGUI.RandomBoxMode.FREE_COMMON);
            Play.Wait(1.5f);
            Play.Tap(Play.Find("get_gift_01"));
            Play.Wait(3f);
            string name = StandIn.LastGUI.First(d => d.Kind == "label").text;
            // The name is matched against character infos after the first four.
            var info = CharManager.Instance.GetCharInfo().Skip(4).First(i => i.charName == name);
            Play.Tap(Play.Find("back_01"));
            Play.Wait(1.5f);
            return info.charType;
        }

        private static void Own(CharManager.CharType c)
        {
            // Marks the character as owned both in the save file and on its in-memory info.
            FileCharacter.Instance.AddCharacter(c.ToString());
            CharManager.Instance.GetCharInfo()[CharManager.Instance.GetCharIndex(c)].keep = true;
        }

        private static string Talk(GameObject player)
        {
            // Gives "" while the runner has no Talk child.
            var t = player.transform.Find("Talk");
            return t == null ? "" : t.GetComponent<TextMesh>().text;
        }
    }
}
