/*
 * Plays runs of the game and checks movement, death and scoring, the continue, pause, gangs,
 * character abilities, the camera, map queries, the jump queue and raw touch states. StartRun
 * reaches the menu through Play.ToMenu and taps play; Hop taps the field and waits 0.3 s per hop.
 * A hop forward moves the runner 39 along z, so z 429 is eleven hops out and the river row at 468
 * is the twelfth. Some tests work below the GUI, building a BlockElement by hand with a private
 * static counter set by reflection, or reading Touch state one frame at a time.
 */
using System.Linq;
using System.Reflection;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class RunTests
    {
        /// <summary>
        /// Screen point tapped for every hop and used as the start of each drag.
        /// </summary>
        static readonly Vector2 Field = new Vector2(270, 600);

        static GameMain Game => Singleton<GameMain>.Instance;
        static Vector3 Runner => Game.CurrentCharacter.transform.position;

        /// <summary>A first start skipped to the main menu, then Play tapped.</summary>
        static string StartRun(string folder = null)
        {
            folder = Play.ToMenu(folder);
            Play.Tap(Play.Find("play_01"));
            Play.Wait(2f);
            return folder;
        }

        /// <summary>
        /// Each tap gets 0.3 s before the next; taps in consecutive frames queue instead, as
        /// JumpQueueHoldsTwoHopsChainedFromTheLastTarget shows.
        /// </summary>
        static void Hop(int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Play.Tap(Field);
                Play.Wait(0.3f);
            }
        }

        /// <summary>
        /// Drains the log, so each call sees only the lines since the last drain; any line starting
        /// with Exception or Error fails.
        /// </summary>
        static void AssertNoErrors() =>
            Assert.DoesNotContain(StandIn.TakeLog(), l => l.StartsWith("Exception") || l.StartsWith("Error"));

        // The seeded CITY map puts a river at z 468: the twelfth row ahead of the start.
        const int RowsToRiver = 12;

        [Fact]
        public void PlayHopsToARiverDeathGameOverAndASecondRun()
        {
            string folder = StartRun();
            Assert.True(Game.IsGamePlay);
            Assert.Equal(0, Game.Score);

            // The camera looks back at the runner: a drag to the left hops to +x, a drag up hops back.
            Hop();
            Assert.Equal(new Vector3(0, 0, 39), Runner);
            Play.Drag(Field, Field + new Vector2(-120, 0)); Play.Wait(0.3f);
            Assert.Equal(new Vector3(39, 0, 39), Runner);
            Play.Drag(Field, Field + new Vector2(120, 0)); Play.Wait(0.3f);
            Play.Drag(Field, Field + new Vector2(0, -100)); Play.Wait(0.3f);
            Assert.Equal(new Vector3(0, 0, 0), Runner);
            Play.Drag(Field, Field + new Vector2(0, 100)); Play.Wait(0.3f);
            Assert.Equal(new Vector3(0, 0, 39), Runner);
            // Returning to row 39 after stepping back leaves the score at 1.
            Assert.Equal(1, Game.Score);

            Singleton<FileOption>.Instance.beginnerProgress = 1;
            // Eleven more hops from z 39: ten land on the rows up to 429 and the eleventh lands on
            // the river at 468, so the score stops at 429 / 39 = 11.
            Hop(RowsToRiver - 1);
            Assert.True(Game.CurrentCharBase.IsDeath());
            Assert.True(Runner.y < 0f);
            Assert.Equal(11, Game.Score);
            Assert.True(Play.Shows("Best 11"));
            Assert.False(Game.IsGamePlay);

            // After six seconds the menu is back; zeroing the in-memory best and gold before Load
            // proves 11 and 100 were read from the save.
            Play.Wait(6f);
            Assert.True(Play.Shows("play_01"));
            Singleton<FileCharacter>.Instance.bestScore = 0;
            Singleton<FileCharacter>.Instance.gold = 0;
            Singleton<FileCharacter>.Instance.Load();
            Assert.Equal(11, Singleton<FileCharacter>.Instance.bestScore);
            Assert.Equal(100, Singleton<FileCharacter>.Instance.gold);
            AssertNoErrors();

            Play.Tap(Play.Find("play_01"));
            Play.Wait(2f);
            // The second run starts from the origin with a live runner and a zero score, and the
            // row at z -780 reads WALK_ROAD again.
            Assert.Equal(Vector3.zero, Runner);
            Assert.False(Game.CurrentCharBase.IsDeath());
            Assert.True(Game.IsGamePlay);
            Assert.Equal(0, Game.Score);
            Assert.Equal(BlockInfo.BlockType.WALK_ROAD, MapEngine.Instance.GetBlockType(new Vector3(0, 0, -780)));
            Hop(2);
            Assert.Equal(2, Game.Score);
            Assert.True(Play.Shows("Best 11"));
            Assert.True(Play.Shows("2"));
            AssertNoErrors();
        }

        [Fact]
        public void ContinueFromTheRewardPanelResumesAtTheLastSafeRowWithThePizzas()
        {
            string folder = StartRun();
            Singleton<FileOption>.Instance.beginnerProgress = 1;
            // Twelve hops reach the river row at 468; the pizza count at that moment is kept for
            // comparison after continuing.
            Hop(RowsToRiver);
            int pizzas = Game.lastPizzaCount;
            Play.Wait(4f);

            // Tapping free_ch_01 after the death does not resume yet; play restarts on the next
            // tap on the field.
            Play.Tap(Play.Find("free_ch_01"));
            Assert.False(Game.IsGamePlay);
            Play.Tap(Field);
            Play.Wait(0.5f);

            // The runner comes back on the last safe row, 468 − 39 = 429, alive and holding the
            // pizzas it had.
            Assert.Equal(new Vector3(0, 0, 429), Runner);
            Assert.False(Game.CurrentCharBase.IsDeath());
            Assert.True(Game.IsGamePlay);
            Assert.Equal(pizzas, Game.CurrentCharBase.GetPizzaCount());
            Assert.Equal(2, Singleton<FileOption>.Instance.beginnerProgress);
            // One continue per run: AvailContinue is false afterwards, and beginnerProgress has
            // moved from 1 to 2.
            Assert.False(Game.AvailContinue());
            AssertNoErrors();
        }

        [Fact]
        public void EscapePausesAndResumesDuringPlay()
        {
            StartRun();
            Hop();
            Play.Key(KeyCode.Escape);
            // Escape pauses with timeScale 0 and the resume panel shown; a second of StandIn time
            // leaves Time.time unchanged.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(PauseMgr.Instance.panelResume.activeSelf);
            float now = Time.time;
            Play.Wait(1f);
            Assert.Equal(now, Time.time);

            // A second Escape resumes, and the next hop still lands, taking the runner to 78.
            Play.Key(KeyCode.Escape);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(PauseMgr.Instance.panelResume.activeSelf);
            Hop();
            Assert.Equal(new Vector3(0, 0, 78), Runner);
        }

        [Fact]
        public void IdleRunnerBringsAGangAndTheNpcsRunWithoutErrors()
        {
            StartRun();
            Hop();
            // No gang within 4.5 s of the last hop; a second later exactly one Homeless-tagged
            // object exists, since Single throws on none or several.
            Play.Wait(4.5f);
            Assert.Empty(GameObject.FindGameObjectsWithTag("Homeless"));
            Play.Wait(1f);
            var gang = GameObject.FindGameObjectsWithTag("Homeless").Single();
            Assert.NotNull(gang.GetComponent<HomelessWalkAI>());
            Assert.True(MapEngine.Instance.IsNearFromGang(Game.CurrentCharacter.transform));

            // A second later the gang is past z 39, the runner's row, and Thief-tagged NPCs exist;
            // ten more seconds must not kill the runner.
            Play.Wait(1f);
            Assert.True(gang.transform.position.z > 39f);
            Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Thief"));
            Play.Wait(10f);
            Assert.False(Game.CurrentCharBase.IsDeath());
            AssertNoErrors();
        }

        [Fact]
        public void AbilitiesComeFromTheLoadedCharacter()
        {
            // Start and Escape skip the tutorial without ToMenu's clearing of statics.
            Play.Start();
            Play.Wait(4f);
            Play.Key(KeyCode.Escape);
            Play.Wait(4f);
            Game.ChangeCharacter(CharManager.CharType.HUNGRYELEPHANT);
            Assert.Equal(CharManager.ConceptType.FOREST, CharManager.Instance.CurConcept);
            Play.Tap(Play.Find("play_01"));
            Play.Wait(2f);
            // With no hop at all, the score reaches 1 within 6.2 s of the tap.
            Play.Wait(4.2f);
            Assert.Equal(1, Game.Score);

            var lion = CharManager.Instance.Load(CharManager.CharType.DEPRESSEDLION, false).GetComponent<CharBase>().ability;
            Assert.Equal(5f, lion.timeOutAdjust);
            Assert.Equal(1.4f, lion.gangJumpTimeWeight);
            Assert.Equal(0.7f, CharManager.Instance.Load(CharManager.CharType.SMARTPENGUIN, false).GetComponent<CharBase>().ability.jumpTimeWeight);
            Assert.Equal(0f, CharManager.Instance.Load(CharManager.CharType.STREETMAN, false).GetComponent<CharBase>().ability.pizzaAddInterval);

            // A thief takes all but one pizza from an ordinary character, one from the panda.
            var runner = Game.CurrentCharBase;
            // Each round refills the runner to five pizzas, then gives away a roll from that
            // character's defence range: of 5, STREETMAN keeps 1 and SLEEPYPANDA keeps 4.
            foreach (var (c, left) in new[] { (CharManager.CharType.STREETMAN, 1), (CharManager.CharType.SLEEPYPANDA, 4) })
            {
                while (runner.GetPizzaCount() < 5) runner.AddPizza();
                var ability = CharManager.Instance.Load(c, false).GetComponent<CharBase>().ability;
                runner.PizzaGiveToNpc(Random.Range(ability.pizzaDefenceMin, ability.pizzaDefenceMax));
                Assert.Equal(left, runner.GetPizzaCount());
            }
        }

        [Fact]
        public void CameraFollowsTheRunnerAndFlipsWithTheScreen()
        {
            StartRun();
            var cam = Talmeria.Up.Camera.Instance.Main;
            Assert.Equal(90f, cam.fieldOfView);
            Hop(5);
            Play.Wait(1f);
            // After five hops and a second to settle, the camera sits 235 to 265 ahead of the
            // runner on z.
            float behind = cam.transform.position.z - Runner.z;
            Assert.InRange(behind, 235f, 265f);

            // Landscape narrows the view to 55 and tilts the camera to 31 degrees; portrait
            // restores 90 and 45, each compared to two decimals.
            StandIn.SetScreen(960, 540);
            Play.Wait(0.2f);
            Assert.Equal(55f, cam.fieldOfView);
            Assert.Equal(31f, cam.transform.eulerAngles.x, 2);
            StandIn.SetScreen(540, 960);
            Play.Wait(0.2f);
            Assert.Equal(90f, cam.fieldOfView);
            Assert.Equal(45f, cam.transform.eulerAngles.x, 2);
        }

        [Fact]
        public void BlockIndexCountsRowsFromTheNearEndAndRoundsHalfARow()
        {
            Play.Start();
            Play.Wait(4f);
            Play.Key(KeyCode.Escape);
            Play.Wait(4f);
            var map = MapEngine.Instance;
            Assert.Equal(BlockInfo.BlockType.WALK_ROAD, map.GetBlockType(new Vector3(0, 0, -780)));
            Assert.Equal(BlockInfo.BlockType.FOREST, map.GetBlockType(new Vector3(0, 0, 429)));
            Assert.Equal(BlockInfo.BlockType.WALK_ROAD, map.GetBlockType(new Vector3(0, 0, 390)));
            Assert.Equal(BlockInfo.BlockType.RIVER, map.GetBlockType(new Vector3(0, 0, 468)));
            // park_01 at z 351: FOREST at 429, WALK_ROAD at 390; half a row rounds up.
            Assert.Equal(BlockInfo.BlockType.WALK_ROAD, map.GetBlockType(new Vector3(0, 0, 409)));
            // 409 − 390 = 19 is under half of 39, 19.5, so it stays on the road row; 410 − 390 =
            // 20 passes it and reads as the forest row.
            Assert.Equal(BlockInfo.BlockType.FOREST, map.GetBlockType(new Vector3(0, 0, 410)));
            // A z past the generated map gives BLOCK_TYPE_MAX and no raft info.
            Assert.Equal(BlockInfo.BlockType.BLOCK_TYPE_MAX, map.GetBlockType(new Vector3(0, 0, 5000)));
            Assert.Null(map.GetRaftInfo(new Vector3(0, 0, 5000)));

            // CanGo: x within 3.4 blocks, z more than 3 past the oldest block.
            Assert.True(map.CanGo(Vector3.zero, new Vector3(132f, 0, 39), 19.5f));
            // 3.4 × 39 = 132.6, so x 132 passes and 133 fails, on either side.
            Assert.False(map.CanGo(Vector3.zero, new Vector3(133f, 0, 39), 19.5f));
            Assert.False(map.CanGo(Vector3.zero, new Vector3(-133f, 0, 39), 19.5f));
            Assert.False(map.CanGo(Vector3.zero, new Vector3(0, 0, -778f), 19.5f));
            Assert.True(map.CanGo(Vector3.zero, new Vector3(0, 0, -776f), 19.5f));
        }

        [Fact]
        public void JumpQueueHoldsTwoHopsChainedFromTheLastTarget()
        {
            StartRun();
            for (int i = 0; i < 3; i++)
            {
                // Three press-release pairs in consecutive frames, with no wait between them,
                // queue hops faster than they can run.
                StandIn.PointerDown(Field); StandIn.Frame();
                StandIn.PointerUp(Field); StandIn.Frame();
            }
            Play.Wait(1f);
            // Only two of the three taps became hops: z 78 and a score of 2.
            Assert.Equal(new Vector3(0, 0, 78), Runner);
            Assert.Equal(2, Game.Score);

            // A hop into the edge is undone: the runner stays on its row.
            for (int i = 0; i < 4; i++)
            {
                // Each left drag moves +39 on x: 39, 78, 117; the fourth would land at 156, beyond
                // the 132.6 bound of CanGo, and is undone.
                Play.Drag(Field, Field + new Vector2(-120, 0)); Play.Wait(0.3f);
            }
            Assert.Equal(new Vector3(117, 0, 78), Runner);
        }

        [Fact]
        public void ScoreLiftsTheBestAndTheRecordBannerShowsOnceAbove20()
        {
            StartRun();
            // isShowNewRecord is private, so it is read and reset by reflection on the MainGUI
            // instance.
            var banner = typeof(MainGUI).GetField("isShowNewRecord", BindingFlags.NonPublic | BindingFlags.Instance);
            Game.TopScore = 30;
            // A score under or equal to the best, 25 or 30, neither lifts the best nor raises the
            // banner.
            Game.Score = 25;
            Assert.Equal(30, Game.TopScore);
            Assert.False((bool)banner.GetValue(Game.mainGUI));
            Game.Score = 30;
            Assert.Equal("Best 30", Game.TopScoreToString);
            Assert.False((bool)banner.GetValue(Game.mainGUI));

            // 31 beats 30: the best follows and the banner turns on.
            Game.Score = 31;
            Assert.Equal(31, Game.TopScore);
            Assert.Equal("31", Game.ScoreToString);
            Assert.True((bool)banner.GetValue(Game.mainGUI));
            // With the banner cleared, a further record of 32 does not turn it on again within the
            // run.
            banner.SetValue(Game.mainGUI, false);
            Game.Score = 32;
            Assert.False((bool)banner.GetValue(Game.mainGUI));
        }

        [Fact]
        public void BystandersAndForestObstaclesAreRolledAndPlacedPerLane()
        {
            StartRun();
            // A block with a river lane at its far end and a forest lane at its near end.
            var go = new GameObject("lanes");
            // Placed at z 5000, far past the generated rows, so only this block's objects are
            // counted there.
            go.transform.position = new Vector3(0, 0, 5000);
            var info = go.AddComponent<BlockInfo>();
            info.types = new[] { BlockInfo.BlockType.RIVER, BlockInfo.BlockType.FOREST };
            BlockElement.ResetBlockCount();
            typeof(BlockElement).GetField("createdBlockCount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 20);
            new BlockElement { instance = go, blockInfo = info, depth = 2 }.CreateRealtimeObject();
            // Two Thief-tagged bystanders are created for the block, both on its own z of 5000
            // rather than spread along its lanes.
            var bystanders = GameObject.FindGameObjectsWithTag("Thief").Where(t => t.transform.position.z >= 5000).ToList();
            Assert.Equal(2, bystanders.Count);
            Assert.All(bystanders, b => Assert.Equal(5000f, b.transform.position.z));

            // Rolls made within one second differ (a forest roll is a tree 70 times in 74, so 200 rolls).
            Assert.True(Enumerable.Range(0, 10).Select(_ => ObstacleFactory.CreateRandomHomeless().name).Distinct().Count() > 1);
            // If a forest roll is a tree 70 times in 74, all 200 rolls matching has chance
            // (70/74)^200, about 1.5e-5; a null roll counts as its own value through ?..
            Assert.True(Enumerable.Range(0, 200).Select(_ => ObstacleFactory.CreateObstacleOnForest()?.GetComponent<ObstacleType>().myType).Distinct().Count() > 1);

            var released = new ObstacleInfo();
            released.Release();
            // A released ObstacleInfo must still take five new forest obstacles without logging an
            // error.
            for (int i = 0; i < 5; i++) released.AddNewObstacle(new Vector3(0, 0, 6000), BlockInfo.BlockType.FOREST);
            AssertNoErrors();
        }

        [Fact]
        public void TouchTurnsThePointerIntoOneStateAFrame()
        {
            // No scene is loaded: only StandIn and the screen size are reset, and the Touch
            // singleton is read directly.
            StandIn.Reset();
            StandIn.SetScreen(540, 960);
            var touch = Singleton<Touch>.Instance;
            InputState Next() { StandIn.Frame(); return touch.CurrentState; }

            Assert.Equal(InputState.STATE.IDLE, Next().state);
            StandIn.PointerDown(new Vector2(100, 500));
            var s = Next();
            // The frame of the press reports CLICK_LEFT at the pointer, and the next held frame
            // reports PUSHED_LEFT.
            Assert.Equal(InputState.STATE.CLICK_LEFT, s.state);
            Assert.Equal(new Vector2(100, 500), s.pos);
            Assert.Equal(InputState.STATE.PUSHED_LEFT, Next().state);
            StandIn.PointerMove(new Vector2(160, 510));
            s = Next();
            Assert.Equal(InputState.STATE.DRAG_LEFT, s.state);
            Assert.Equal(InputState.DRAG_DIRECTION.RIGHT, s.dragDir);
            // Moving from x 100 to 160 is a rightward drag of 160 − 100 = 60, kept on the release
            // frame as DRAG_RELEASE_LEFT before the state returns to IDLE.
            Assert.Equal(60f, s.dragDistanceX);
            StandIn.PointerUp(new Vector2(160, 510));
            s = Next();
            Assert.Equal(InputState.STATE.DRAG_RELEASE_LEFT, s.state);
            Assert.Equal(60f, s.dragDistanceX);
            Assert.Equal(InputState.STATE.IDLE, Next().state);

            StandIn.PointerDown(new Vector2(100, 500)); Next();
            StandIn.PointerMove(new Vector2(105, 400));
            // y falls by 100 while x rises by 5, and the drag reads as UP.
            Assert.Equal(InputState.DRAG_DIRECTION.UP, Next().dragDir);
            StandIn.PointerUp(new Vector2(105, 400)); Next();

            StandIn.PointerDown(new Vector2(100, 500)); Next();
            StandIn.PointerUp(new Vector2(100, 500));
            // A press and release with no move give RELEASE_LEFT.
            Assert.Equal(InputState.STATE.RELEASE_LEFT, Next().state);

            StandIn.PointerDown(new Vector2(100, 500)); Next();
            StandIn.Run(0.6f);
            StandIn.PointerUp(new Vector2(100, 500));
            // A press held for 0.6 s before the release gives PUSHED_RELEASE_LEFT instead.
            Assert.Equal(InputState.STATE.PUSHED_RELEASE_LEFT, Next().state);
        }
    }
}
