// Stand-in for Unity's Behaviour and MonoBehaviour: enabled, coroutines, Invoke; yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awake;    // Awake sent (or, for engine behaviours, woken in the scene)
        internal bool live;     // OnEnable sent and no OnDisable since
        internal bool started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (value)
                {
                    StandIn.Wake(this);
                }
                else
                {
                    StandIn.Sleep(this);
                }
            }
        }
    }

    /// <summary>Base of scripts: messages are found by name, as in Unity.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Starts the IEnumerator method of that name.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = StandIn.FindMethod(GetType(), methodName, null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[1] : null));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.inScene || !gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            StandIn.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in StandIn.coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, this))
                {
                    co.Stop();
                }
            }
        }

        /// <summary>Calls the parameterless method of that name after time seconds (scaled time).</summary>
        public void Invoke(string methodName, float time)
        {
            StandIn.invokes.Add(new StandIn.Invocation { owner = this, method = methodName, due = Time.time + time, frame = Time.frameCount });
        }

    }

    /// <summary>Base of what a coroutine may yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes once that many seconds of scaled time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes after the next fixed step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Resumes after OnGUI of this frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Other }

        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        internal int readyFrame;
        internal float readyTime;
        internal object waitOn;

        internal Coroutine()
        {
        }

        internal bool Ready(Wait phase)
        {
            if (wait != phase)
            {
                return false;
            }
            switch (wait)
            {
                case Wait.Frame:
                    return Time.frameCount >= readyFrame;
                case Wait.Seconds:
                    return Time.frameCount >= readyFrame && Time.time >= readyTime;
                case Wait.Other:
                    return waitOn is AsyncOperation op && op.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs until the next yield; a yielded IEnumerator runs nested, to its end first.</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                waitOn = y;
                if (y is Coroutine c)
                {
                    if (c.done)
                    {
                        continue;
                    }
                    wait = Wait.Other;
                    c.waiters.Add(this);
                    return;
                }
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    wait = Wait.Seconds;
                    readyTime = Time.time + w.seconds;
                }
                else
                {
                    wait = y is WaitForFixedUpdate ? Wait.Fixed : y is WaitForEndOfFrame ? Wait.EndOfFrame : y is AsyncOperation ? Wait.Other : Wait.Frame;
                }
                return;
            }
        }

        // Ended by itself: whoever yielded it goes on at once.
        private void Finish()
        {
            Stop();
            foreach (Coroutine w in waiters)
            {
                if (!w.done && w.waitOn == this)
                {
                    w.Step();
                }
            }
        }

        internal void Stop()
        {
            done = true;
            StandIn.coroutines.Remove(this);
        }
    }
}
