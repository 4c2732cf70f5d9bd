// Stand-in for the Unity engine (headless): coroutines, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        List<Action<AsyncOperation>> handlers;
        public virtual bool isDone => done;
        public virtual float progress => done ? 1f : prog;
        /// <summary>
        /// Both settings are only stored and nothing here reads them, whereas in Unity
        /// allowSceneActivation set to false holds a scene load at progress 0.9 and priority orders
        /// background loads.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else { (handlers ??= new List<Action<AsyncOperation>>()).Add(value); Coroutines.Watch(this); } }
            remove { handlers?.Remove(value); }
        }
        // Marks the operation finished and raises `completed`.
        internal void Finish() { done = true; prog = 1f; RaiseCompleted(); }
        internal void RaiseCompleted()
        {
            if (handlers == null) return;
            var hs = handlers; handlers = null;
            foreach (var h in hs) try { h(this); } catch (Exception e) { Headless.LogException(e); }
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();
        static readonly List<AsyncOperation> watched = new List<AsyncOperation>();

        internal static void Reset() { all.Clear(); watched.Clear(); }
        internal static void Watch(AsyncOperation op) { if (!watched.Contains(op)) watched.Add(op); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy || owner.go.isAsset)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = name };
            owner.routines.Add(c); all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            c.done = true; c.owner.routines.Remove(c); all.Remove(c);
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Headless.LogException(e); more = false; }
            if (c.done) return; // stopped from inside
            if (!more)
            {
                Stop(c);
                foreach (var p in all.ToArray()) if (p.wait == c && !p.done && p.frame < Time.frameCount) Step(p);
                return;
            }
            var w = c.routine.Current;
            if (w is IEnumerator ie && !(w is CustomYieldInstruction)) w = Start(c.owner, ie, null);
            c.wait = w; c.frame = Time.frameCount;
            if (w is WaitForSeconds ws) c.until = Time.time + ws.seconds;
        }

        static bool Ready(Coroutine c) => c.frame < Time.frameCount && c.wait switch
        {
            null => true,
            WaitForSeconds _ => Time.time >= c.until,
            WaitForEndOfFrame _ => false,
            Coroutine inner => inner.done,
            AsyncOperation op => op.isDone,
            CustomYieldInstruction cy => !cy.keepWaiting,
            _ => true,
        };

        internal static void Resume(bool endOfFrame)
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                if (endOfFrame ? c.wait is WaitForEndOfFrame && c.frame <= Time.frameCount : Ready(c)) { c.frame = Time.frameCount; Step(c); }
            }
            if (endOfFrame) return;
            foreach (var op in watched.ToArray()) if (op.isDone) { watched.Remove(op); op.RaiseCompleted(); }
        }
    }
}
