/*
 * Drives a non-player character that hops across a block grid, first waiting near the player and
 * then moving toward path checkpoints, and later carrying off the player's pizza, escaping or
 * fleeing gangs. Each AI state has a coroutine with the same name, and assigning CurState starts
 * it. Those coroutines ask the Pathfinder component for a direction, turn and call OnJumpUp. The
 * jump then plays out through the DoJumpStart, DoJumping and DoJumpEnd overrides, which share
 * jumpQueue, curWalkType, jumpStartPos and accJumpTime. DoJumpEnd usually hands control back to
 * DECISION, which closes the loop, but the pizza, escape and runaway states run their own endless
 * loops instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talmeria.Up;
using Event = Talmeria.Up.Event;

namespace Talmeria.Pizza
{
    public class HomelessWalkAI : HomelessBase
    {
        /// <summary>
        /// Each member except NONE must match the name of a coroutine method in this class, because
        /// the CurState setter starts the coroutine by calling ToString on the value; renaming one
        /// side without the other breaks that state.
        /// </summary>
        private enum AIState
        {
            DECISION,
            WAIT_FOR_PATH,       // 방향 기다림
            JUMP_TO_CHECKPOINT,  // 보너스 점으로 점프
            JUMP_TO_RANDOM,      // 보너스 점으로 가는 거리에 있는게 아니면 랜덤하게 가는 방향 찾고 점프
            WAIT_FOR_SECOND,     // 1초 기다렸다가 DECISION 으로
            JUMP_TO_RIVER,
            WAIT_FOR_PLAYER,
            GET_PIZZA,
            ESCAPE,
            RUNAWAY_FROM_GANG,
            NONE
        }

        AIState curState_ = AIState.NONE;

        /// <summary>
        /// Base durations in seconds for one walk step and one run step; RUN_TIME is overwritten in
        /// DoJumpStart, ESCAPE and RUNAWAY_FROM_GANG by scaling with the current character's
        /// ability weights.
        /// </summary>
        float WALK_TIME = 0.7f;
        float RUN_TIME = 0.4f;

        protected Pathfinder pathfinder;
        protected Transform spineRoot;
        protected GameObject effectDirty;

        protected bool isWalking = false;
        protected bool isGangMode = false;
        protected bool isForcedRun = false;
        /// <summary>
        /// Set when a TAKE_PLAYERS_PIZZA event names this object, and never cleared here; while
        /// set, OnUpdate calls UpdatePizza every frame.
        /// </summary>
        private bool isTaker = false;

        protected enum WalkType
        {
            JUMP,
            WALK,
            RUN
        }

        /// <summary>
        /// Chosen per step in DoJumpStart and read by DoJumping to decide how position is
        /// interpolated.
        /// </summary>
        protected WalkType curWalkType = WalkType.WALK;

        private AIState CurState
        {
            get { return curState_; }
            // Assigning the current value again does nothing, so a state's coroutine is not
            // restarted. NONE starts nothing. The previous state's coroutine is not stopped here;
            // most states end right after choosing the next state.
            set
            {
                if (value == curState_)
                {
                    return;
                }

                curState_ = value;

                if (curState_ != AIState.NONE)
                {
                    StartCoroutine(curState_.ToString());
                }
            }
        }

        public override string GetJumpUpName()
        {
            return "Running_Jump";
        }

        public override string GetStandingJumpName()
        {
            return "Standing_Jump";
        }

        override protected void OnStart() 
        {
            SetShaderDefault();
            base.OnStart();
            // The pathfinder is added at runtime, so it exists only after OnStart; OnDestroy and
            // every state coroutine rely on it.
            pathfinder = gameObject.AddComponent<Pathfinder>();
            pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_JUMP;

            // Starts the WAIT_FOR_PLAYER coroutine immediately, so the AI loop begins as soon as
            // setup reaches this point.
            CurState = AIState.WAIT_FOR_PLAYER;

            Singleton<MapEngine>.Instance.AddDynamicNPC(gameObject);

            spineRoot = Util.FindChild(transform, "Root_jnt");

            isWalking = false;

            Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.RESPAWN, new System.Action(Event_Respawn));

            Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.TAKE_PLAYERS_PIZZA, Event_TakePlayersPizza, false);
        }

        override protected void OnUpdate()
        {
            // A dead NPC stops rotating, talking and advancing its timers, so a jump in progress
            // freezes.
            if (isDeath)
            {
                return;
            }

            RotateUpdate();
            UdpateTalk();
            CheckOutOfBlock();
            UpdateWarningColor();

            // Only an object currently tagged Thief tries to take the player's pizza; tag changes
            // elsewhere (Obstacle, Fugitive, Untagged) switch this off.
            if (gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Thief))
            {
                TakePlayersPizza();
            }

            if (isTaker)
            {
                UpdatePizza();
            }

            // accJumpTime is reset to zero in DoJumpStart and drives the RUN and WALK
            // interpolation in DoJumping.
            accTime += Time.deltaTime;
            accJumpTime += Time.deltaTime;
        }

        void LateUpdate()
        {
            // Runs after the frame's animation has been applied, pinning the root joint to its
            // parent so the clips cannot shift the body away from the transform that MoveUpdate
            // moves.
            spineRoot.localPosition = Vector3.zero;
            MoveUpdate();
        }

        void OnDestroy()
        {
            if (aniPlayer != null)
            {
                aniPlayer.Stop();
            }

            StopAllCoroutines();

            pathfinder.isMaking = false;

            // If the event singleton is already gone, for example during shutdown, unregistering
            // is skipped.
            if (!Singleton<Event>.CheckInstance())
            {
                return;
            }

            Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.REWIND_POSITION, Event_RewindPosition);
            Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.TAKE_PLAYERS_PIZZA, Event_TakePlayersPizza);
        }

        /// <summary>
        /// Replaces the four movement clips: the old ones are removed under their current names,
        /// then the Char/origin versions are loaded and added under their own names, so later
        /// CrossFade calls by aniXxx.name play the new clips.
        /// </summary>
        protected void LoadPizzaAni()
        {
            animation.RemoveClip(aniStandingJump.name);
            animation.RemoveClip(aniRunning.name);
            animation.RemoveClip(aniJumpUp.name);
            animation.RemoveClip(aniIdle.name);

            aniStandingJump = Singleton<Resource>.Instance.LoadInstance<AnimationClip>("Char/origin/Standing_Jump");
            aniRunning = Singleton<Resource>.Instance.LoadInstance<AnimationClip>("Char/origin/Running");
            aniJumpUp = Singleton<Resource>.Instance.LoadInstance<AnimationClip>("Char/origin/Running_Jump");
            aniIdle = Singleton<Resource>.Instance.LoadInstance<AnimationClip>("Char/origin/Idle");

            animation.AddClip(aniStandingJump, aniStandingJump.name);
            animation.AddClip(aniRunning, aniRunning.name);
            animation.AddClip(aniJumpUp, aniJumpUp.name);
            animation.AddClip(aniIdle, aniIdle.name);
        }

        protected override void DoJumpStart()
        {
            // Checks the first queued hop against the map, with a tolerance of half a block depth.
            jumpQueue[0].canGo = Singleton<MapEngine>.Instance.CanGo(transform.position, jumpQueue[0].GetTargetPos(), 0.5f * Singleton<MapEngine>.Instance.BlockSizeZ, gameObject);

            if (isRiverWood)
            {
                // While riding river wood, a position beyond MaxValidBlockX on either side blocks
                // the hop.
                if (Mathf.Abs(transform.position.x) > Singleton<MapEngine>.Instance.MaxValidBlockX)
                {
                    jumpQueue[0].canGo = false;
                }
            }

            if (!jumpQueue[0].canGo)
            {
                // A blocked hop is dropped from the queue; if nothing is left, the NPC goes idle
                // and re-plans from DECISION.
                AdjustCantGoJumpQueue();

                jumpQueue.RemoveAt(0);

                if (jumpQueue.Count < 1)
                {
                    aniPlayer.CrossFade(aniIdle.name, FADE_TIME);

                    CurState = AIState.DECISION;
                }
            }
            else
            {
                BlockInfo.BlockType blockType = Singleton<MapEngine>.Instance.GetBlockType(jumpQueue[0].GetTargetPos());

                switch (blockType)
                {
                    case BlockInfo.BlockType.RIVER:
                        // If river wood sits at the target, the hop follows that transform so the
                        // NPC lands on the moving log.
                        Transform riverUnder = CheckRiverUnder(jumpQueue[0].GetTargetPos(), TagManager.Tag.RiverWood); // 강 위에 있는게 riverwood 면서 targetpos 에 있다면
                        if (riverUnder != null)
                        {
                            jumpQueue[0].SetTargetTrans(riverUnder);
                        }

                        // Every queued target, not just the first, is snapped on Z; on land X is
                        // snapped as well, so the whole queue stays on the grid.
                        for (int i = 0; i < jumpQueue.Count; ++i)
                        {
                            jumpQueue[i].SetTargetPos(GetGenericPositionZ(jumpQueue[i].GetTargetPos()));
                        }

                        if (IsPlayer())
                        {
                            Singleton<Sound>.Instance.PlayOnce(clipJump, 1f);
                        }
                        else if (IsSoundValidDistance())
                        {
                            Singleton<Sound>.Instance.PlayOnce(clipJumpNpc, 1f);
                        }

                        curWalkType = WalkType.JUMP;
                        break;
                    case BlockInfo.BlockType.CAR:
                        curWalkType = WalkType.RUN;
                        break;
                    case BlockInfo.BlockType.TRAIN:
                        curWalkType = WalkType.RUN;
                        break;
                    default:
                        for (int i = 0; i < jumpQueue.Count; ++i)
                        {
                            jumpQueue[i].SetTargetPos(GetGenericPositionX(jumpQueue[i].GetTargetPos()));
                            jumpQueue[i].SetTargetPos(GetGenericPositionZ(jumpQueue[i].GetTargetPos()));
                        }

                        curWalkType = WalkType.WALK;
                        break;
                }

                // A walk step is upgraded to a run in gang mode or forced-run mode and plays the
                // run clip at 1.4x speed. Otherwise the block the NPC stands on can still turn it
                // into a jump (river) or a run (car or train lane).
                if (curWalkType == WalkType.WALK)
                {
                    if (isGangMode)
                    {
                        aniPlayer[aniRunning.name].speed = 1.4f;
                        curWalkType = WalkType.RUN;
                    }
                    else if (isForcedRun)
                    {
                        aniPlayer[aniRunning.name].speed = 1.4f;
                        curWalkType = WalkType.RUN;
                    }
                    else
                    {
                        BlockInfo.BlockType sBlockType = Singleton<MapEngine>.Instance.GetBlockType(transform.position);

                        switch (sBlockType)
                        {
                            case BlockInfo.BlockType.RIVER:
                                curWalkType = WalkType.JUMP;
                                break;
                            case BlockInfo.BlockType.CAR:
                                curWalkType = WalkType.RUN;
                                break;
                            case BlockInfo.BlockType.TRAIN:
                                curWalkType = WalkType.RUN;
                                break;
                        }
                    }
                }

                switch (curWalkType)
                {
                    case WalkType.JUMP:
                        aniPlayer.CrossFade(aniJumpUp.name, FADE_TIME);
                        break;
                    case WalkType.RUN:
                        aniPlayer.CrossFade(aniRunning.name, FADE_TIME);
                        break;
                    case WalkType.WALK:
                        aniPlayer[aniWalking.name].speed = 1.5f;
                        aniPlayer.CrossFade(aniWalking.name, FADE_TIME);
                        break;
                }

                // Records the start of this hop; DoJumping interpolates from jumpStartPos to the
                // target of curJumpQueueInfo.
                curJumpQueueInfo = jumpQueue[0];
                jumpStartPos = transform.position;
                accJumpTime = 0.0f;
                isWalking = true;
            }

            // RUN_TIME is recomputed on every start, even for a blocked hop. For example, a
            // gangJumpTimeWeight of 2 gives 0.35 * 2 = 0.7 s per run step, and a
            // thiefJumpTimeWeight of 1 gives 0.4 s.
            if (isGangMode)
            {
                RUN_TIME = 0.35f * Singleton<GameMain>.Instance.CurrentCharBase.ability.gangJumpTimeWeight;
            }
            else
            {
                RUN_TIME = 0.4f * Singleton<GameMain>.Instance.CurrentCharBase.ability.thiefJumpTimeWeight;
            }
        }

        override public bool IsJumping()
        {
            // True only between a successful DoJumpStart and DoJumpEnd while a clip is still
            // playing.
            return isWalking && aniPlayer.isPlaying;
        }

        override public void DoJumping()
        {
            // 같은값 복사
            CharBase.JumpQueueInfo sJumpQueueInfo = curJumpQueueInfo;
            // A hop whose canGo was false only clears isWalking and never reaches DoJumpEnd.
            if (sJumpQueueInfo.canGo)
            {
                // Vector3.Lerp clamps t to 0..1, so the position settles on the target once time
                // runs out. For example, with RUN_TIME 0.4 the NPC is halfway after 0.2 s. With
                // WALK_TIME 0.7 and a weight of 1 it is halfway after 0.35 s. JUMP follows the
                // jump clip's normalized time instead.
                switch (curWalkType)
                {
                    case WalkType.JUMP:
                        transform.position = Vector3.Lerp(jumpStartPos, sJumpQueueInfo.GetTargetPos(), aniPlayer[aniJumpUp.name].normalizedTime);
                        break;
                    case WalkType.RUN:
                        transform.position = Vector3.Lerp(jumpStartPos, sJumpQueueInfo.GetTargetPos(), accJumpTime / RUN_TIME);
                        break;
                    case WalkType.WALK:
                        transform.position = Vector3.Lerp(jumpStartPos, sJumpQueueInfo.GetTargetPos(), accJumpTime / (WALK_TIME * Singleton<GameMain>.Instance.CurrentCharBase.ability.thiefJumpTimeWeight));
                        break;
                }


                if (Util.Same(transform.position, sJumpQueueInfo.GetTargetPos()))
                {
                    // Once Util.Same reports arrival, the position is set exactly to the target
                    // before the jump ends.
                    transform.position = sJumpQueueInfo.GetTargetPos();

                    DoJumpEnd();
                }
            }
            else
            {
                isWalking = false;
            }
        }

        override protected void DoJumpEnd()
        {
            base.DoJumpEnd();

            // Idle is only played 0.7 s later, and only if no further hop has been queued by then,
            // so chained hops do not flicker to idle.
            Invoke("ChangeIdle", 0.7f);

            isWalking = false;

            // GET_PIZZA, ESCAPE and RUNAWAY_FROM_GANG queue their own next hop in a loop, so only
            // the other states return to DECISION here.
            if (CurState != AIState.GET_PIZZA && CurState != AIState.ESCAPE && CurState != AIState.RUNAWAY_FROM_GANG)
            {
                CurState = AIState.DECISION;
            }
        }

        protected void ChangeIdle()
        {
            if (jumpQueue.Count < 1)
            {
                aniPlayer.CrossFade(aniIdle.name, FADE_TIME);
            }
        }

        /// <summary>
        /// Looks one block ahead in +Z; the result is passed to Pathfinder.MakePath by every state
        /// that plans a path.
        /// </summary>
        protected bool NextIsRiver()
        {
            return Singleton<MapEngine>.Instance.GetBlockType(new Vector3(transform.position.x, transform.position.y, transform.position.z + Singleton<MapEngine>.Instance.BlockSizeZ)) == BlockInfo.BlockType.RIVER;
        }

        override public void OnDeath(DeathType t)
        {
            // Repeated deaths are ignored, so the sound and the fade-out coroutine start once.
            if (isDeath)
            {
                return;
            }

            aniPlayer.Stop();

            ShowDeathScene(t);

            isDeath = true;
            // Clearing the tag stops tag-based behaviour such as the Thief check in OnUpdate.
            gameObject.tag = TagManager.GetTagStr(TagManager.Tag.Untagged);

            if (IsSoundValidDistance())
            {
                Singleton<Sound>.Instance.PlayOnce(clipDie, 1f);
            }

            StartCoroutine(FadeOutDestroy());
        }

        /// <summary>
        /// Left empty so that calls through the override do nothing; GET_PIZZA calls the base
        /// versions directly to give the taker its pizza.
        /// </summary>
        public override void LoadPizza()
        {
        }

        public override void AddPizza()
        {
        }

        override public void Event_RewindPosition(object[] rewindLength)
        {
            // Unity's equality treats a destroyed object as null, so a destroyed NPC that is still
            // subscribed ignores the rewind.
            if (this == null)
            {
                return;
            }

            base.Event_RewindPosition(rewindLength);

            // 다시 경로 그림
            pathfinder.RemakePath();
        }

        public void Event_TakePlayersPizza(object[] taker)
        {
            // Ignored while still tagged Homeless (before WAIT_FOR_PLAYER retags or in gang mode),
            // while already carrying or escaping, or once dead.
            if (gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Homeless) || CurState == AIState.GET_PIZZA || CurState == AIState.ESCAPE || IsDeath())
            {
                return;
            }

            // taker[0] must be a CharBase; the event goes to every subscriber, and only the one it
            // names becomes the taker.
            CharBase charBase = (CharBase)taker[0];

            if (charBase == this)
            {
                isTaker = true;
            }

            if (isTaker)
            {
                // Stops whatever state coroutine is running, including endless loops such as
                // RUNAWAY_FROM_GANG, and cancels path building before GET_PIZZA starts.
                StopAllCoroutines();

                pathfinder.isMaking = false;

                CurState = AIState.GET_PIZZA;
            }
        }

        override protected void OnCollisionEnterNPC(Collision col)
        {
            base.OnCollisionEnterNPC(col);
            // During ESCAPE, touching a Character-tagged object knocks it back along the normal of
            // the first contact point.
            if (col.transform.tag == TagManager.GetTagStr(TagManager.Tag.Character) && CurState == AIState.ESCAPE)
            {
                PunchOfPlayer(col.contacts[0].normal);
            }
        }

        IEnumerator DECISION()
        {
            // Gangs never flee; other NPCs near a gang or lion switch to fleeing before planning.
            if (!isGangMode)
            {
                if (Singleton<MapEngine>.Instance.IsNearFromGang(transform) || Singleton<MapEngine>.Instance.IsNearFromLion(transform))
                {
                    CurState = AIState.RUNAWAY_FROM_GANG;
                    yield break;
                }
            }

            // If MakePath returns false, it is called once more before falling back to a random
            // sideways hop.
            if (pathfinder.MakePath(this, NextIsRiver()))
            {
                CurState = AIState.WAIT_FOR_PATH;
            }
            else
            {
                if (pathfinder.MakePath(this, NextIsRiver()))
                {
                    CurState = AIState.WAIT_FOR_PATH;
                }
                else
                {
                    CurState = AIState.JUMP_TO_RANDOM;
                }
            }
        }

        IEnumerator WAIT_FOR_PATH()
        {
            // Gang NPCs poll the pathfinder every frame, others every 0.1 s.
            while (!pathfinder.IsDone())
            {
                // threading 중일때는 실행을 양보. 유니티에서 강제로 양보해야 할 수가 있다고 함.
                if (isGangMode)
                {
                    yield return 0;
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            if (pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE)
            {
                // Random.Range with ints excludes the maximum, so 0..29 out of 0..99 gives a 30%
                // chance of a random hop and 70% of waiting one second.
                if (Random.Range(0, 100) < 30)
                {
                    CurState = AIState.JUMP_TO_RANDOM;
                }
                else
                {
                    CurState = AIState.WAIT_FOR_SECOND;
                }
            }
            else
            {
                CurState = AIState.JUMP_TO_CHECKPOINT;
            }

            yield break;
        }

        IEnumerator JUMP_TO_CHECKPOINT()
        {
            InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
            switch (pathfinder.NextDirection())
            {
                case InputState.DRAG_DIRECTION.UP:
                    turnDir = InputState.DRAG_DIRECTION.UP;
                    break;
                case InputState.DRAG_DIRECTION.DOWN:
                    turnDir = InputState.DRAG_DIRECTION.DOWN;
                    break;
                case InputState.DRAG_DIRECTION.LEFT:
                    turnDir = InputState.DRAG_DIRECTION.LEFT;
                    break;
                case InputState.DRAG_DIRECTION.RIGHT:
                    turnDir = InputState.DRAG_DIRECTION.RIGHT;
                    break;
                case InputState.DRAG_DIRECTION.NONE:
                    break;
            }

            // The pathfinder's direction is passed to OnTurn unchanged; NONE passes through as
            // NONE.
            OnTurn(turnDir);

            // Queue 를 비우고 진행
            while (jumpQueue.Count > 1)
            {
                yield return 0;
            }

            OnJumpUp();

            // NONE starts no coroutine, so the state stays idle until DoJumpEnd, or a failed
            // DoJumpStart, sets DECISION.
            CurState = AIState.NONE;
        }

        IEnumerator JUMP_TO_RANDOM()
        {
            InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
            // The int overload returns 0 or 1, so the hop is left or right with equal odds.
            switch (Random.Range(0, 2))
            {
                case 0:
                    turnDir = InputState.DRAG_DIRECTION.LEFT;
                    break;
                case 1:
                    turnDir = InputState.DRAG_DIRECTION.RIGHT;
                    break;
            }

            OnTurn(turnDir);

            // 가끔 방향을 틀어서 점프를 막을 수 있는데 딜레이를 주며 방향 전환
            yield return new WaitForSeconds(Random.Range(0.0f, 0.25f));

            // The state is left as JUMP_TO_RANDOM; DoJumpEnd or a blocked DoJumpStart then moves
            // it back to DECISION.
            OnJumpUp();
        }

        IEnumerator WAIT_FOR_SECOND()
        {
            yield return new WaitForSeconds(1f);

            CurState = AIState.DECISION;
        }

        IEnumerator JUMP_TO_RIVER()
        {
            yield break;
        }

        private IEnumerator WAIT_FOR_PLAYER()
        {
            // Checks every second until a player exists, the game has started and the player is
            // alive.
            while (Singleton<GameMain>.Instance.CurrentCharacter == null || Singleton<GameMain>.Instance.IsWaitForStart || Singleton<GameMain>.Instance.CurrentCharBase.IsDeath())
            {
                yield return new WaitForSeconds(1.0f);
            }

            // Stays dormant while the player is more than 200 units away and the NPC is not more
            // than half a block behind the player in Z. For example, with a block depth of 10, an
            // NPC at z 100 and the player at z 106, 105 > 106 fails and the NPC wakes up.
            while (Vector3.Distance(transform.position, Singleton<GameMain>.Instance.CurrentCharacter.transform.position) > 200f && transform.position.z + Singleton<MapEngine>.Instance.BlockSizeZ * 0.5f > Singleton<GameMain>.Instance.CurrentCharacter.transform.position.z)
            {
                yield return new WaitForSeconds(1f);

                if (!isGangMode)
                {
                    if (Singleton<MapEngine>.Instance.IsNearFromGang(transform) || Singleton<MapEngine>.Instance.IsNearFromLion(transform))
                    {
                        CurState = AIState.RUNAWAY_FROM_GANG;
                        yield break;
                    }
                }
            }

            // An NPC still tagged Homeless becomes a gang member, tinted from white to red, and
            // from then on skips the flee checks.
            if (gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Homeless))
            {
                ShowWarningColor(Util.ToColor(255, 255, 255, 255), Util.ToColor(255, 64, 64, 255));
                isGangMode = true;
            }

            CurState = AIState.DECISION;
        }

        IEnumerator GET_PIZZA()
        {
            if (isTaker)
            {
                LoadPizzaAni();

                aniPlayer.Play(aniIdle.name);

                base.LoadPizza();

                // At least one pizza is added. A last give of 0 gives 1 pizza, and a last give of
                // 3 gives 3.
                int pizzaCount = Mathf.Max(Singleton<GameMain>.Instance.CurrentCharBase.GetLastGivePizza(), 1);

                for (int i = 0; i < pizzaCount; ++i)
                {
                    base.AddPizza();
                }
            }

            // From here on MakePath uses the comeback mode; ESCAPE switches it again for the
            // taker.
            pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_COMEBACK;

            // 훔쳐 가는 도중에 에너미 머리가 플레이어 쪽을 보는 현상 수정
            HideWarningColor();
            gameObject.GetComponent<HeadLook>().enabled = false;

            GameObject.Destroy(effectDirty);
            effectDirty = null;

            // The taker turns up, plays the standing jump for 0.9 to 1.3 s, triggers the cut scene
            // and moves on to ESCAPE, whose Fugitive tag is already in place.
            if (isTaker)
            {
                OnTurn(InputState.DRAG_DIRECTION.UP);
                aniPlayer.Play(aniStandingJump.name);
                yield return new WaitForSeconds(Random.Range(0.9f, 1.3f));

                Singleton<GameMain>.Instance.ShowCutSceneCatchHim();

                // 카메라 워킹 동안 플레이어가 도망 못가게
                gameObject.tag = TagManager.GetTagStr(TagManager.Tag.Fugitive);
                CurState = AIState.ESCAPE;

                yield break;
            }
            else
            {
                // 훔친 것을 가지고 도망가는 도중에 일시적으로 Tag.Thief 가 멈추었다가 실행되는 현상 수정
                gameObject.tag = TagManager.GetTagStr(TagManager.Tag.Obstacle);
            }

            // Each pass plans a path, waits for it and hops once. A failed plan or a NONE
            // direction retries after 1.5 s. Fleeing is checked at the start of every pass.
            while (true)
            {
                if (!isGangMode)
                {
                    if (Singleton<MapEngine>.Instance.IsNearFromGang(transform) || Singleton<MapEngine>.Instance.IsNearFromLion(transform))
                    {
                        CurState = AIState.RUNAWAY_FROM_GANG;
                        yield break;
                    }
                }

                if (!pathfinder.MakePath(this, NextIsRiver()))
                {
                    yield return new WaitForSeconds(1.5f);
                    continue;
                }

                while (!pathfinder.IsDone())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE)
                {
                    yield return new WaitForSeconds(1.5f);
                    continue;
                }

                InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
                switch (pathfinder.NextDirection())
                {
                    case InputState.DRAG_DIRECTION.UP:
                        turnDir = InputState.DRAG_DIRECTION.UP;
                        break;
                    case InputState.DRAG_DIRECTION.DOWN:
                        turnDir = InputState.DRAG_DIRECTION.DOWN;
                        break;
                    case InputState.DRAG_DIRECTION.LEFT:
                        turnDir = InputState.DRAG_DIRECTION.LEFT;
                        break;
                    case InputState.DRAG_DIRECTION.RIGHT:
                        turnDir = InputState.DRAG_DIRECTION.RIGHT;
                        break;
                }

                OnTurn(turnDir);
                // One frame passes after turning before the queue is checked and the jump starts.
                yield return 0;

                // Queue 를 비우고 진행
                while (jumpQueue.Count > 1)
                {
                    yield return 0;
                }

                OnJumpUp();

                // With a thiefJumpTimeWeight of 1 this waits 0.7 - 0.1 = 0.6 s, slightly shorter
                // than one walk step, before planning the next hop.
                yield return new WaitForSeconds(WALK_TIME * Singleton<GameMain>.Instance.CurrentCharBase.ability.thiefJumpTimeWeight - 0.1f);
            }
        }

        IEnumerator ESCAPE()
        {
            // Forced run makes DoJumpStart turn every land step into a run at the thief run time.
            // DoJumpEnd leaves this state alone, so this loop alone drives movement until the NPC
            // dies or is destroyed.
            pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_ESCAPE;

            RUN_TIME = 0.4f * Singleton<GameMain>.Instance.CurrentCharBase.ability.thiefJumpTimeWeight;
            isForcedRun = true;

            while (true)
            {
                if (!pathfinder.MakePath(this, NextIsRiver()))
                {
                    yield return new WaitForSeconds(1.5f);
                    continue;
                }

                while (!pathfinder.IsDone())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE)
                {
                    yield return new WaitForSeconds(1.5f);
                    continue;
                }

                InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
                switch (pathfinder.NextDirection())
                {
                    case InputState.DRAG_DIRECTION.UP:
                        turnDir = InputState.DRAG_DIRECTION.UP;
                        break;
                    case InputState.DRAG_DIRECTION.DOWN:
                        turnDir = InputState.DRAG_DIRECTION.DOWN;
                        break;
                    case InputState.DRAG_DIRECTION.LEFT:
                        turnDir = InputState.DRAG_DIRECTION.LEFT;
                        break;
                    case InputState.DRAG_DIRECTION.RIGHT:
                        turnDir = InputState.DRAG_DIRECTION.RIGHT;
                        break;
                }

                OnTurn(turnDir);
                yield return 0;
                
                // Queue 를 비우고 진행
                while (jumpQueue.Count > 1)
                {
                    yield return 0;
                }

                OnJumpUp();

                // Between hops the loop waits only FADE_TIME, so the next plan starts while the
                // current run step may still be under way.
                yield return new WaitForSeconds(FADE_TIME);
            }
        }

        IEnumerator RUNAWAY_FROM_GANG()
        {
            
            // The path mode is chosen by which side of the player the NPC is on: the reverse mode
            // is used when its Z is below the player's.
            gameObject.tag = TagManager.GetTagStr(TagManager.Tag.Fugitive);
            
            //npc가 캐릭터보다 아래에 있는지, 위에 있는지, 체크
            if (transform.position.z < Singleton<GameMain>.Instance.CurrentCharacter.transform.position.z)
            {
                pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG_REVERSE;
            }
            else
            {
                pathfinder.CurPathMode = Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG;
            }
            
            // The same forced-run setup as ESCAPE; this loop never exits, so the NPC keeps fleeing
            // until its coroutines are stopped.
            RUN_TIME = 0.4f * Singleton<GameMain>.Instance.CurrentCharBase.ability.thiefJumpTimeWeight;
            isForcedRun = true;

            while (true)
            {
                if (!pathfinder.MakePath(this, NextIsRiver()))
                {
                    yield return new WaitForSeconds(1.5f);
                    continue;
                }

                while (!pathfinder.IsDone())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE)
                {
                    yield return new WaitForSeconds(1.5f);
                    continue;
                }

                InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
                switch (pathfinder.NextDirection())
                {
                    case InputState.DRAG_DIRECTION.UP:
                        turnDir = InputState.DRAG_DIRECTION.UP;
                        break;
                    case InputState.DRAG_DIRECTION.DOWN:
                        turnDir = InputState.DRAG_DIRECTION.DOWN;
                        break;
                    case InputState.DRAG_DIRECTION.LEFT:
                        turnDir = InputState.DRAG_DIRECTION.LEFT;
                        break;
                    case InputState.DRAG_DIRECTION.RIGHT:
                        turnDir = InputState.DRAG_DIRECTION.RIGHT;
                        break;
                }

                OnTurn(turnDir);
                yield return 0;

                // Queue 를 비우고 진행
                while (jumpQueue.Count > 1)
                {
                    yield return 0;
                }

                OnJumpUp();

                yield return new WaitForSeconds(FADE_TIME);
            }
        }
    }
}
