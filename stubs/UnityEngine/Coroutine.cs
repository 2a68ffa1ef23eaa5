// Stand-in for Unity's coroutines and yield instructions (Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float until;
        int frame;
        internal bool done;

        // Runs the first step at once, like Unity; an inactive object cannot start one.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner);
            c.stack.Push(routine);
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        Coroutine(MonoBehaviour owner) => this.owner = owner;

        internal static void StopAll(Behaviour owner) =>
            Engine.routines.Where(c => ReferenceEquals(c.owner, owner)).ToList().ForEach(c => c.done = true);

        internal static void StepAll(bool endOfFrame)
        {
            foreach (var c in Engine.routines.ToArray())
            {
                c.done |= c.owner.destroyed || !c.owner.gameObject.activeInHierarchy;
                try
                {
                    if (!c.done && c.Ready(endOfFrame))
                    {
                        c.Step();
                    }
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    c.done = true;
                }
            }
            Engine.routines.RemoveAll(c => c.done);
        }

        bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame || endOfFrame)
            {
                return wait is WaitForEndOfFrame && endOfFrame;
            }
            return frame < Time.frameCount && wait switch
            {
                WaitForSeconds _ => Time.time >= until - 1e-4f,
                WaitForSecondsRealtime _ => Time.unscaledTime >= until - 1e-4f,
                WaitWhile w => !w.predicate(),
                Coroutine other => other.done,
                _ => true,
            };
        }

        // Runs to the next yield; a yielded IEnumerator runs nested at once.
        void Step()
        {
            frame = Time.frameCount;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    if (done)
                    {
                        // Whoever yielded this coroutine goes on at once.
                        Engine.routines.Where(r => !r.done && ReferenceEquals(r.wait, this)).ToList().ForEach(r => r.Step());
                    }
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else
                {
                    wait = top.Current;
                    until = wait is WaitForSeconds w ? Time.time + w.seconds
                        : wait is WaitForSecondsRealtime r ? Time.unscaledTime + r.seconds : 0f;
                    return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Unity derives WaitForSecondsRealtime from CustomYieldInstruction, an IEnumerator; here it is
    /// a plain class that only Ready recognises.
    /// </summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// WaitWhile is likewise a CustomYieldInstruction in Unity but a plain class in this stub.
    /// </summary>
    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
    }
}
