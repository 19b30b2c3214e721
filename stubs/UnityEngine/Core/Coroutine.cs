// Stand-in for the engine's coroutines and yield instructions: a coroutine resumes each frame
// after Update; null waits a frame, WaitForSecondsRealtime frame time, a nested enumerator or
// coroutine runs to its end first.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// Timed by the frame clock, which gains a fixed 1/60 s each frame, rather than by real
        /// time as in Unity.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Coroutine waitingFor;
        int steppedFrame = -1;

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
        }

        internal void Step()
        {
            if (done || steppedFrame == Engine.frame || (waitingFor != null && !waitingFor.done)) return;
            steppedFrame = Engine.frame;
            waitingFor = null;
            while (stack.Count > 0 && !done)
            {
                bool more;
                try
                {
                    more = stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Engine.errors++;
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                switch (stack.Peek().Current)
                {
                    case Coroutine c:
                        waitingFor = c;
                        return;
                    case IEnumerator e:
                        stack.Push(e);
                        continue;
                    // Any other yielded value waits one frame here, whereas Unity waits out timed
                    // and async-operation yields.
                    default:
                        return;
                }
            }
            done = true;
        }
    }
}
