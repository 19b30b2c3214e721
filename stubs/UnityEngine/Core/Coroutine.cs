// Stand-in for the engine's coroutines and yield instructions: a coroutine resumes each frame
// after Update; null waits a frame, WaitForSeconds game time, WaitForSecondsRealtime frame time,
// a nested enumerator or coroutine runs to its end first.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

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
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal string invokeName;
        float resumeAt = float.MinValue;
        Coroutine waitingFor;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (done || steppedFrame == Engine.frame || Time.time < resumeAt || (waitingFor != null && !waitingFor.done)) return;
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
                    case WaitForSeconds w:
                        resumeAt = Time.time + w.seconds;
                        return;
                    case Coroutine c:
                        waitingFor = c;
                        return;
                    case IEnumerator e:
                        stack.Push(e);
                        continue;
                    default:
                        return;
                }
            }
            done = true;
        }
    }
}
