/*
 * Drives a computer-controlled character as a state machine in which each AIState value starts the
 * coroutine method of the same name. The usual loop is a one-second wait, then DECISION asks the
 * Pathfinder for a route and WAIT_FOR_PATH polls until it is done. The character then jumps toward
 * the first path step or in a random direction, and DoJumpEnd returns it to DECISION. Respawn
 * resets the cycle, and a position rewind restarts any path work in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Talmeria.Up;


namespace Talmeria.Pizza
{
    public class PenguinAI : CharBase, IPathfinderEvent
    {
        enum AIState
        {
            DECISION = 0,
            WAIT_FOR_PATH,
            JUMP_TO_CHECKPOINT,
            JUMP_TO_RANDOM,
            WAIT_FOR_SECOND,
            JUMP_TO_RIVER,
            NONE,
        }

        private AIState curState_ = AIState.NONE;
        private AIState CurState
        {
            get { return curState_; }
            // Ignores a repeat of the current state. Otherwise it starts the coroutine named by
            // the enum value without stopping the one already running, so each state name that is
            // set needs a matching method.
            set
            {
                if (value == curState_)
                    return;

                Debug.Log("CurState=" + value);
                curState_ = value;
                StartCoroutine(curState_.ToString());
            }
        }

        protected Pathfinder pathfinder;


        protected override void OnStart()
        {
            base.OnStart();

            pathfinder = gameObject.AddComponent<Pathfinder>();
            // AUTOPLAY makes the map build target checkpoints.
            pathfinder.CurPathMode = Pathfinder.PathMode.AUTOPLAY;

            CurState = AIState.WAIT_FOR_SECOND;
        }

        protected override void OnUpdate()
        {
            if (isDeath)
                return;

            MoveUpdate();
            RotateUpdate();

            // Moving pizzaTime one second ahead limits AddPizza to one call per second of game
            // time.
            if (pizzaTime < Time.time)
            {
                pizzaTime = Time.time + 1.0f;
                AddPizza();
            }

            accTime += Time.deltaTime;
        }


        public virtual CharBase GetCharBase()
        {
            return this;
        }


        protected override void DoJumpEnd()
        {
            base.DoJumpEnd();

            CurState = AIState.DECISION;
        }


        protected bool NextIsRiver()
        {
            bool bResult = false;

            // Looks up the block one BlockSizeZ ahead of the current position.
            if (MapEngine.Instance.GetBlockType(new UnityEngine.Vector3(transform.position.x, transform.position.y, transform.position.z + MapEngine.Instance.BlockSizeZ)) == BlockInfo.BlockType.RIVER)
                bResult = true;

            return bResult;
        }


        public override void Event_Respawn()
        {
            // Unity's overloaded == makes this true for a destroyed object, so events that arrive
            // after destruction are ignored.
            if (this == null)
                return;

            base.Event_Respawn();
            // Stops any map build or search in progress before the wait state restarts the cycle.
            pathfinder.StopAllCoroutines();

            CurState = AIState.WAIT_FOR_SECOND;
        }

        public override void Event_RewindPosition(object[] rewindLength)
        {
            if (this == null)
                return;

            base.Event_RewindPosition(rewindLength);
            // Restarts a pending build from the new position. It has no effect when the pathfinder
            // is idle.
            pathfinder.RemakePath();
        }



        /// <summary>
        /// MakePath returns false only while a previous run is still busy. After two refusals 1.5 s
        /// apart, the character jumps sideways instead.
        /// </summary>
        IEnumerator DECISION()
        {
            // 길찾기 가능
            if (pathfinder.MakePath(this, NextIsRiver()) == true)
            {
                CurState = AIState.WAIT_FOR_PATH;
            }
            // 길찾기 불가능
            else
            {
                // 잠시 1.5초 기다렸다 한번더 검사
                yield return new WaitForSeconds(1.5f);

                // 길찾기 가능
                if (pathfinder.MakePath(this, NextIsRiver()) == true)
                {
                    CurState = AIState.WAIT_FOR_PATH;
                }
                // 길찾기 불가능
                else
                {
                    CurState = AIState.JUMP_TO_RANDOM;
                }
            }


        }
        IEnumerator WAIT_FOR_PATH()
        {
            while (!pathfinder.IsDone())
                yield return new WaitForSeconds(0.1f);

            // Adds 0 to 0.1 s of jitter unless a river is ahead.
            if (NextIsRiver() == false)
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.00f, 0.10f));

            if (pathfinder.NextDirection() == InputState.DRAG_DIRECTION.NONE)
            {
                // The integer Range excludes 100, so values 0 to 49 (half the cases) pick a random
                // jump and the rest wait a second.
                if (UnityEngine.Random.Range(0, 100) < 50)
                    CurState = AIState.JUMP_TO_RANDOM;
                else
                    CurState = AIState.WAIT_FOR_SECOND;
            }
            else
            {
                CurState = AIState.JUMP_TO_CHECKPOINT;
            }
        }

        IEnumerator JUMP_TO_CHECKPOINT()
        {
            // Copies the path direction. A NONE result passes through unchanged.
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

            // With a river ahead, the jump is made at once, without the ready pose or the delay.
            if (NextIsRiver() == false)
            {
                OnJumpReady();
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.00f, 0.10f));
            }

            OnJumpUp();
        }
        IEnumerator JUMP_TO_RANDOM()
        {
            InputState.DRAG_DIRECTION turnDir = InputState.DRAG_DIRECTION.NONE;
            // Integer Range(0, 2) yields 0 or 1, so the random jump goes left or right, never
            // forward.
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    turnDir = InputState.DRAG_DIRECTION.LEFT;
                    break;
                case 1:
                    turnDir = InputState.DRAG_DIRECTION.RIGHT;
                    break;
            }

            OnTurn(turnDir);
            OnJumpReady();
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.00f, 0.25f));
            OnJumpUp();
        }
        IEnumerator WAIT_FOR_SECOND()
        {
            yield return new WaitForSeconds(1.0f);
            CurState = AIState.DECISION;
        }

        IEnumerator JUMP_TO_RIVER()
        {
            // Ends at once without changing state.
            yield break;
        }
    }
}
