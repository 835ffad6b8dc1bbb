/*
 * Drives small game components and checks their visible effects: the frame counter label, a
 * pulsing indicator, drag weight, effect cameras and fades, rotation, dampers, horns, river sound,
 * penguin AI, helicopter rewind, pathfinder reports and a thief's escape. Each test starts from
 * Play.ToMenu, then creates or fetches a component and steps time with Play.Wait or single
 * StandIn.Frame calls. Results are read back from transforms, audio sources, the last GUI draw
 * list or the log. The timing asserts assume sixty frames to a second, so a loop of 60 frames
 * stands for one second of game time. SoundHorn keeps static counters shared by all horns, so the
 * horn test resets them first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class ComponentTests
    {
        [Fact]
        public void DrawFPSShowsTheFramesOfTheLastSecondAndFTogglesIt()
        {
            Play.ToMenu();
            new GameObject("fps").AddComponent<DrawFPS>();
            // Half a second in, the label has not yet had a full second of frames behind it; the
            // assert only checks what Play.Shows reports for the empty string at that point.
            Play.Wait(0.5f);
            Assert.True(Play.Shows(""));
            // After 1.1 s a whole second of frames lies behind the counter, so the label reads
            // about 60; the 59 to 61 range lets one frame fall either side of the one-second
            // window.
            Play.Wait(0.6f);
            Assert.InRange(Fps(), 59, 61);

            // The first F press removes every label ending in "fps" from the draw list, and the
            // second brings it back with the count still near 60.
            Play.Key(KeyCode.F);
            Assert.DoesNotContain(StandIn.LastGUI, d => d.text != null && d.text.EndsWith("fps"));
            Play.Key(KeyCode.F);
            Assert.InRange(Fps(), 59, 61);
        }

        /// <summary>
        /// Single throws if the label is missing or drawn more than once; cutting the three-letter
        /// suffix turns "60fps" into 60 before parsing.
        /// </summary>
        static int Fps()
        {
            string s = StandIn.LastGUI.Single(d => d.text != null && d.text.EndsWith("fps")).text;
            return int.Parse(s.Substring(0, s.Length - 3));
        }

        [Fact]
        public void ElasticIndicatorPulsesBetweenMinAndMaxOfItsScaleFacingTheCamera()
        {
            Play.ToMenu();
            GameObject go = new GameObject("indicator");
            // The asserts below expect a base scale of 2 to pulse between 1 and 6.
            go.transform.localScale = new Vector3(2f, 2f, 2f);
            ElasticIndicator ei = go.AddComponent<ElasticIndicator>();
            ei.lookAtPlayer = true;
            // Starting min at 99 and max at 0 lets the first sampled frame replace both.
            float min = 99f, max = 0f;
            // Three hundred frames are five seconds, long enough to reach both ends of the pulse.
            for (int i = 0; i < 60 * 5; i++)
            {
                StandIn.Frame();
                min = Mathf.Min(min, go.transform.localScale.x);
                max = Mathf.Max(max, go.transform.localScale.x);
            }
            Assert.Equal(1f, min, 3);
            Assert.Equal(6f, max, 3);
            // After 300 frames the scale is asserted to lie strictly between the extremes, not
            // resting on either.
            Assert.True(go.transform.localScale.x > 1f && go.transform.localScale.x < 6f);
            Vector3 toCam = Singleton<Talmeria.Up.Camera>.Instance.Main.transform.position - go.transform.position;
            // With lookAtPlayer set, forward must point at the main camera, within 0.01 of the
            // normalised direction.
            Assert.True((go.transform.forward - toCam.normalized).magnitude < 0.01f);
        }

        [Fact]
        public void DragSensitiveRisesOnAFastDragAndFallsAfterRelease()
        {
            Play.ToMenu();
            DragSensitive drag = new DragSensitive();
            Vector3 p = new Vector3(100f, 100f, 0f);
            // Sixty frames at 20 units a frame is a one-second fast drag, which is asserted to
            // drive the weight to its ceiling of 1.
            for (int i = 0; i < 60; i++)
            {
                StandIn.Frame();
                p.x += 20f;
                drag.UpdateDragOn(p);
            }
            Assert.Equal(1f, drag.GetDragWeight());

            // The fast samples hold the average up until they are older than 2 s.
            for (int i = 0; i < 60; i++) { StandIn.Frame(); drag.UpdateDragOff(p); }
            // One second after release, every fast sample is still younger than 2 s.
            Assert.Equal(1f, drag.GetDragWeight());
            // Another 120 frames bring the total to three seconds, so every fast sample has aged
            // out and the weight drops to 0.
            for (int i = 0; i < 120; i++) { StandIn.Frame(); drag.UpdateDragOff(p); }
            Assert.Equal(0f, drag.GetDragWeight());

            // A slow drag stays in the falling band; a seeded weight falls from there too.
            drag.SetWeight(1f);
            // Half a second at 1 unit a frame is a slow drag; even starting from the seeded 1, the
            // weight ends below 0.1.
            for (int i = 0; i < 30; i++)
            {
                StandIn.Frame();
                p.x += 1f;
                drag.UpdateDragOn(p);
            }
            Assert.True(drag.GetDragWeight() < 0.1f);
        }

        [Fact]
        public void EffectCamerasFollowTheMainCameraAndEffectsShowHideAndFade()
        {
            Play.ToMenu();
            Effect fx = Singleton<Effect>.Instance;
            UnityEngine.Camera main = Singleton<Talmeria.Up.Camera>.Instance.Main;
            // The 2D effect camera is orthographic and sits at y 500; the 3D one is parented to
            // the main camera's transform so it moves with it.
            Assert.True(fx.Camera2D.orthographic);
            Assert.Equal(500f, fx.Camera2D.transform.position.y);
            Assert.Same(main.transform, fx.Camera3D.transform.parent);
            Assert.Equal("EffectCamera3D", fx.Camera3D.gameObject.tag);
            Assert.Equal(LayerMask.GetMask("Effect2D"), fx.Camera2D.cullingMask);
            Assert.Equal(LayerMask.GetMask("Effect3D"), fx.Camera3D.cullingMask);
            // The field of view is copied to the 3D effect camera within one frame.
            main.fieldOfView = 33f;
            StandIn.Frame();
            Assert.Equal(33f, fx.Camera3D.fieldOfView);

            GameObject effect = new GameObject("effect");
            ParticleSystem ps = new GameObject("ps").AddComponent<ParticleSystem>();
            ps.transform.parent = effect.transform;
            // Hiding stops the particle system on the child too and parks the object at y -500.
            fx.HideEffect(effect);
            Assert.False(Effect.IsPlaying(effect));
            Assert.False(ps.isPlaying);
            Assert.Equal(-500f, effect.transform.position.y);
            fx.ShowEffect(effect);
            Assert.True(Effect.IsPlaying(effect) && ps.isPlaying);
            // A 0.5 s delayed hide leaves the effect playing at 0.3 s and stopped by 0.6 s.
            fx.HideEffectDelayed(effect, 0.5f);
            Play.Wait(0.3f);
            Assert.True(Effect.IsPlaying(effect));
            Play.Wait(0.3f);
            Assert.False(Effect.IsPlaying(effect));

            fx.ShowEffect(effect);
            // Halfway through the fade the start colour's alpha is asserted to lie between 0.6 and
            // 0.8; after 0.6 s the object is gone, which Unity's overloaded == reports as null.
            fx.DestroyEffectColorOff(0.5f, effect);
            Play.Wait(0.3f);
            Assert.True(ps.startColor.a < 0.8f && ps.startColor.a > 0.6f);
            Play.Wait(0.3f);
            Assert.True(effect == null);
        }

        [Fact]
        public void RotateTransformSpinsItsObjectTurnsASecond()
        {
            Play.ToMenu();
            GameObject go = new GameObject("spin");
            // A speed of 0.25 is a quarter turn a second, so one second gives 90 degrees about y,
            // checked to whole degrees.
            go.AddComponent<RotateTransform>().speed = 0.25f;
            Play.Wait(1f);
            Assert.Equal(90f, go.transform.eulerAngles.y, 0);
        }

        [Fact]
        public void DampersDipOnAShockAndComeBack()
        {
            Play.ToMenu();
            GameObject raft = new GameObject("raft");
            raft.transform.position = new Vector3(0f, 10f, 0f);
            // The asserts expect the raft to dip to -3.9 and to sit at 0 after 20 frames, rather
            // than at its starting height of 10.
            ObjectDamper damper = raft.AddComponent<ObjectDamper>();
            float minY = 99f;
            damper.Shock("");
            for (int i = 0; i < 20; i++) { StandIn.Frame(); minY = Mathf.Min(minY, raft.transform.position.y); }
            Assert.Equal(-3.9f, minY, 3);
            Assert.Equal(0f, raft.transform.position.y, 3);

            GameObject ship = new GameObject("ship");
            ship.transform.position = new Vector3(0f, 10f, 0f);
            ShipSisoDamper siso = ship.AddComponent<ShipSisoDamper>();
            // One frame before the shock lets the damper take its resting height of 10, so the
            // centre dip bottoms out at 6.1, 3.9 lower.
            StandIn.Frame();
            minY = 99f;
            siso.Shock("center");
            for (int i = 0; i < 20; i++) { StandIn.Frame(); minY = Mathf.Min(minY, ship.transform.position.y); }
            Assert.Equal(6.1f, minY, 3);
            Assert.Equal(10f, ship.transform.position.y, 3);

            // A shock landing mid-dip keeps the resting height.
            siso.Shock("center");
            StandIn.Frame();
            StandIn.Frame();
            // The second shock lands two frames into a dip, yet the ship still settles back at 10
            // rather than at the dipped height.
            siso.Shock("center");
            for (int i = 0; i < 20; i++) StandIn.Frame();
            Assert.Equal(10f, ship.transform.position.y, 3);

            float minTilt = 0f, maxTilt = 0f;
            siso.Shock("left");
            // DeltaAngle maps localEulerAngles from 0..360 to -180..180, so a reading of 355
            // counts as -5.
            for (int i = 0; i < 20; i++) { StandIn.Frame(); minTilt = Mathf.Min(minTilt, Mathf.DeltaAngle(0f, ship.transform.localEulerAngles.x)); }
            siso.Shock("right");
            for (int i = 0; i < 20; i++) { StandIn.Frame(); maxTilt = Mathf.Max(maxTilt, Mathf.DeltaAngle(0f, ship.transform.localEulerAngles.x)); }
            // A left shock tilts to -5 degrees and a right one to 15, and the ship ends level.
            Assert.Equal(-5f, minTilt, 2);
            Assert.Equal(15f, maxTilt, 2);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, ship.transform.localEulerAngles.x), 2);
        }

        [Fact]
        public void SoundHornSoundsNearTheRunnerOneHornOfAKindAtATime()
        {
            Play.ToMenu();
            // These statics outlive each test, so they are cleared before the horns are created.
            SoundHorn.curPlayCount = 0;
            System.Array.Clear(SoundHorn.usingHorn, 0, SoundHorn.usingHorn.Length);
            Vector3 runner = Singleton<GameMain>.Instance.CurrentCharacter.transform.position;
            // Both BBANG horns are near the runner and the DDI horn is 300 units away; after a
            // second only one BBANG plays, and the distant DDI is silent.
            SoundHorn a = Horn(SoundHorn.HornType.BBANG, runner + new Vector3(0f, 0f, 100f));
            SoundHorn b = Horn(SoundHorn.HornType.BBANG, runner + new Vector3(0f, 0f, 50f));
            SoundHorn far = Horn(SoundHorn.HornType.DDI, runner + new Vector3(0f, 0f, 300f));
            Play.Wait(1f);

            // Which of the two near horns wins is not fixed, so the test takes whichever is
            // playing.
            SoundHorn playing = a.GetComponent<AudioSource>().isPlaying ? a : b;
            SoundHorn other = playing == a ? b : a;
            Assert.True(playing.GetComponent<AudioSource>().isPlaying);
            Assert.Equal("horn_01", playing.GetComponent<AudioSource>().clip.name);
            Assert.False(other.GetComponent<AudioSource>().isPlaying);
            Assert.False(far.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(1, SoundHorn.curPlayCount);

            // A horn that goes away gives its kind back to the other.
            Object.Destroy(playing.gameObject);
            // Destroying the playing horn frees its kind, and within half a second the other
            // starts, keeping the count at 1.
            Play.Wait(0.5f);
            Assert.True(other.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(1, SoundHorn.curPlayCount);
        }

        [Fact]
        public void SoundRiverControlFadesTheRiverInWithinRangeOfTheRunner()
        {
            Play.ToMenu();
            AudioSource src = Singleton<SoundRiverControl>.Instance.GetComponent<AudioSource>();
            Transform runner = Singleton<GameMain>.Instance.CurrentCharacter.transform;
            Vector3 pos = runner.position;
            float d = 99999f;
            // Rows 39 units apart in z are searched, at most 40 of them, for a point less than 120
            // from the river.
            for (int row = 0; row < 40 && d >= 120f; row++)
            {
                pos.z = row * 39f;
                d = MapEngine.Instance.GetDistanceFromRiver(pos);
            }
            Assert.True(d < 120f);
            runner.position = pos;
            Play.Wait(0.1f);
            Assert.True(src.isPlaying && src.loop);
            // The volume scales linearly with closeness: with SfxVolume 1 and d = 30 it is 1 *
            // (120 - 30) / 120 = 0.75.
            Assert.Equal(Singleton<Sound>.Instance.SfxVolume * (120f - d) / 120f, src.volume, 3);

            // Moving 20000 units back takes the runner out of range, so the loop stops and the
            // volume is 0.
            runner.position = pos + new Vector3(0f, 0f, -20000f);
            Play.Wait(0.1f);
            Assert.False(src.isPlaying);
            Assert.Equal(0f, src.volume);
        }

        [Fact]
        public void SoundRiverControlStopsTheLoopingRiverSoundNearTheRiver()
        {
            Play.ToMenu();
            AudioSource src = Singleton<SoundRiverControl>.Instance.GetComponent<AudioSource>();
            Transform runner = Singleton<GameMain>.Instance.CurrentCharacter.transform;
            Vector3 pos = runner.position;
            for (int row = 0; row < 40 && MapEngine.Instance.GetDistanceFromRiver(pos) >= 120f; row++) pos.z = row * 39f;
            runner.position = pos;
            Play.Wait(0.1f);
            Assert.True(src.isPlaying);
            // StopRiverSound stops the source even while the runner stays within range.
            Singleton<SoundRiverControl>.Instance.StopRiverSound();
            Play.Wait(0.1f);
            Assert.False(src.isPlaying);
        }

        [Fact]
        public void PenguinAIHopsOnItsOwnAndGainsAPizzaASecond()
        {
            Play.ToMenu();
            // Tapping play_01 starts a run, and TakeLog then clears the log so that only the
            // penguin's state lines are gathered.
            Play.Tap(Play.Find("play_01"));
            Play.Wait(1f);
            StandIn.TakeLog();
            GameObject runner = Singleton<GameMain>.Instance.CurrentCharacter;
            GameObject go = (GameObject)Object.Instantiate(Resources.Load("Char/prefabs/SMARTPENGUIN"));
            // The prefab's own jumper, smart-penguin and audio-listener components are removed so
            // that only the added PenguinAI moves it.
            Object.DestroyImmediate(go.GetComponent<CharJumper>());
            Object.DestroyImmediate(go.GetComponent<CharSmartPenguin>());
            Object.DestroyImmediate(go.GetComponent<AudioListener>());
            go.tag = "Untagged";
            go.transform.position = runner.transform.position + new Vector3(39f, 0f, 0f);
            PenguinAI ai = go.AddComponent<PenguinAI>();
            ai.ability = new CharAbility();
            StandIn.Frame();
            int pizzas = ai.GetPizzaCount();
            Vector3 start = go.transform.position;

            // Over 4.1 s the penguin gains one pizza a second, four in all, and moves at least 78
            // units forward.
            Play.Wait(4.1f);
            Assert.Equal(pizzas + 4, ai.GetPizzaCount());
            Assert.True(go.transform.position.z >= start.z + 78f);
            string states = string.Join(" ", StandIn.TakeLog().Where(l => l.StartsWith("CurState=")));
            // The logged states must include this run of four transitions in order.
            Assert.Contains("WAIT_FOR_SECOND CurState=DECISION CurState=WAIT_FOR_PATH CurState=JUMP_TO_CHECKPOINT", states);
        }

        [Fact]
        public void HeliManagerMovesItsHelicopterBackByARewindAndDropsItOutsideTheMilitaryConcept()
        {
            Play.ToMenu();
            HeliManager heli = Singleton<HeliManager>.Instance;
            StandIn.Frame();
            GameObject copter = new GameObject("attack_heli_a");
            copter.transform.position = new Vector3(10f, 80f, 63000f);
            heli.CurrentHeli = copter;

            // A rewind of 62400 moves the copter from z 63000 to z 600 and leaves x and y
            // unchanged.
            Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.REWIND_POSITION, 62400f);
            Assert.Equal(new Vector3(10f, 80f, 600f), copter.transform.position);

            // On the next frame the manager drops its reference and destroys the copter; per the
            // test name, this happens because the current concept is not the military one.
            StandIn.Frame();
            Assert.Null(heli.CurrentHeli);
            Assert.True(copter == null);
        }

        /// <summary>
        /// Records the direction of each completed path, so the list's length counts how many times
        /// the pathfinder reported.
        /// </summary>
        class PathReceiver : IPathfinderEvent
        {
            public CharBase runner;
            public List<InputState.DRAG_DIRECTION> got = new List<InputState.DRAG_DIRECTION>();
            public CharBase GetCharBase() => runner;
            public void OnPathfindComplete(Pathfinder pf) => got.Add(pf.NextDirection());
        }

        [Fact]
        public void PathfinderReportsOnceWithTheFinishedPathAfterARemakeOrWithNoStartCell()
        {
            Play.ToMenu();
            PathReceiver r = new PathReceiver { runner = Singleton<GameMain>.Instance.CurrentCharBase };
            Pathfinder pf = new GameObject("pf").AddComponent<Pathfinder>();
            pf.CurPathMode = Pathfinder.PathMode.HOMELESS_COMEBACK;
            // The runner stands three 39-unit steps left of the origin.
            r.runner.transform.position = new Vector3(-3 * 39f, 0f, 0f);
            StandIn.Frame();

            // A remake in the first frame hits the block map build, one in the eighth the search.
            foreach (int remakeAt in new[] { 0, 7 })
            {
                r.got.Clear();
                Assert.True(pf.MakePath(r, false));
                for (int i = 0; i < 30; i++)
                {
                    StandIn.Frame();
                    // Remaking at frame 0 or frame 7 still yields exactly one report, pointing
                    // RIGHT.
                    if (i == remakeAt) pf.RemakePath();
                }
                Assert.Equal(new[] { InputState.DRAG_DIRECTION.RIGHT }, r.got);
            }

            // Outside the window the runaway modes have no start cell and report no path.
            r.runner.transform.position = new Vector3(10 * 39f, 0f, 0f);
            // At x 390 neither runaway mode finds a start cell; MakePath still returns true, and a
            // single NONE is reported.
            foreach (Pathfinder.PathMode mode in new[] { Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG, Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG_REVERSE })
            {
                r.got.Clear();
                pf.CurPathMode = mode;
                Assert.True(pf.MakePath(r, false));
                Play.Wait(0.5f);
                Assert.Equal(new[] { InputState.DRAG_DIRECTION.NONE }, r.got);
            }
        }

        [Fact]
        public void HomelessJumpAIThiefKeepsEscapingAfterItLands()
        {
            Play.ToMenu();
            GameObject go = (GameObject)Object.Instantiate(Resources.Load("Map/Prefabs/Object/Hobo03"));
            // The Thief tag and a head-look target are set by hand, since the test's event treats
            // this object as a thief.
            go.tag = "Thief";
            go.GetComponent<HeadLook>().targetObj = Singleton<GameMain>.Instance.CurrentCharacter.transform;
            go.transform.position = new Vector3(0f, 0f, 5 * 39f);
            HomelessJumpAI ai = go.GetComponent<HomelessJumpAI>();
            StandIn.Frame();
            // The event carries the AI as the only element of an object array.
            Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.TAKE_PLAYERS_PIZZA, new object[] { ai });
            Play.Wait(4f);
            // After four seconds the thief is beyond z 273, two 39-unit steps past its start, and
            // its private state field still reads ESCAPE.
            Assert.True(go.transform.position.z > 7 * 39f);
            Assert.Equal("ESCAPE", typeof(HomelessJumpAI).GetField("curState_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai).ToString());
        }

        /// <summary>
        /// A repeat window of 0.2 to 0.3 s lets each horn retry several times within the test's
        /// waits.
        /// </summary>
        static SoundHorn Horn(SoundHorn.HornType type, Vector3 pos)
        {
            GameObject go = new GameObject("horn");
            go.transform.position = pos;
            SoundHorn horn = go.AddComponent<SoundHorn>();
            horn.myHorn = type;
            horn.repeatMinTime = 0.2f;
            horn.repeatMaxTime = 0.3f;
            return horn;
        }
    }
}
