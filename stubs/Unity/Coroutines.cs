// Stand-in for the engine's coroutine scheduler and its yield instructions: a coroutine runs at
// once up to its first yield, then resumes after Update (null, WaitForSeconds, WaitUntil, an
// AsyncOperation, another Coroutine) or at the end of the frame (WaitForEndOfFrame).
// A yielded IEnumerator runs nested, at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal int YieldFrame;
        internal int YieldPass;
        internal float ResumeTime;
        internal bool Done;
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static int pass;

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // Unity refuses to start a coroutine on a behaviour whose object is inactive and logs
            // an error; this stub starts it anyway, runs it to its first yield, and stops it only
            // at the next pass of Run.
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        public static void Stop(Coroutine co) => Finish(co, resumeWaiters: false);

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.Where(c => ReferenceEquals(c.Owner, owner)).ToArray()) Stop(co);
        }

        public static void Clear() => running.Clear();

        /// <summary>One pass after Update (or at the end of the frame) over the coroutines that were waiting when it began.</summary>
        public static void Run(bool endOfFrame)
        {
            pass++;
            foreach (var co in running.ToArray())
            {
                if (co.Done || co.YieldPass >= pass) continue;
                // Unity stops an object's coroutines the moment it is deactivated or destroyed.
                // Here they are stopped only when a pass reaches them, so deactivating and
                // reactivating an object within one frame leaves them running.
                if (co.Owner.IsDestroyed || !co.Owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (IsReady(co, endOfFrame)) Step(co);
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            switch (co.Waiting)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case Coroutine other: return !endOfFrame && other.Done;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.ResumeTime - 0.00001f;
                case CustomYieldInstruction custom: return !endOfFrame && !custom.keepWaiting;
                case AsyncOperation operation: return !endOfFrame && operation.isDone;
                default: return !endOfFrame && Time.frameCount > co.YieldFrame;
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.Owner);
                    Finish(co, resumeWaiters: true);
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co, resumeWaiters: true); return; }
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = yielded;
                co.YieldFrame = Time.frameCount;
                co.YieldPass = pass;
                if (yielded is WaitForSeconds wait) co.ResumeTime = Time.time + wait.Seconds;
                if (yielded is Coroutine other)
                {
                    if (other.Done) continue;
                    other.Waiters.Add(co);
                }
                return;
            }
        }

        private static void Finish(Coroutine co, bool resumeWaiters)
        {
            if (co.Done) return;
            co.Done = true;
            running.Remove(co);
            var waiters = co.Waiters.ToArray();
            co.Waiters.Clear();
            if (!resumeWaiters) return;
            // A coroutine that waits for this one goes on in the same frame.
            foreach (var waiter in waiters)
                if (!waiter.Done && waiter.Waiting == co) Step(waiter);
        }
    }
}
