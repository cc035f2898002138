// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (the engine does not run here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, running, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            // Matches by iterator type anywhere on the stack, so every coroutine of this owner
            // running that method stops, whether nested or started by another call; Unity stops
            // only the one started with this enumerator object.
            Engine.coroutines.RemoveAll(c => c.owner == this && c.Runs(routine));
        }

        public void StopCoroutine(string methodName)
        {
            // Also stops coroutines started with an IEnumerator, since the name comes from the
            // iterator type; Unity stops by name only those started with the string overload.
            Engine.coroutines.RemoveAll(c => c.owner == this && c.method == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Delay(time, () => Engine.Call(this, methodName), this, methodName);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Delay(time, () => Engine.Call(this, methodName), this, methodName, Math.Max(repeatRate, 1e-4f));
        }

        public void CancelInvoke() => Engine.timers.RemoveAll(t => t.owner == this);
        public void CancelInvoke(string methodName) => Engine.timers.RemoveAll(t => t.owner == this && t.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        int advancedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            method = routine.GetType().Name.Split('>')[0].TrimStart('<');
        }

        internal bool Runs(IEnumerator routine) => stack.Any(e => e.GetType() == routine.GetType());

        internal bool Ready()
        {
            if (advancedFrame == Time.frameCount) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine other: return other.done || !Engine.coroutines.Contains(other);
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        internal void Advance()
        {
            waitingOn = null;
            advancedFrame = Time.frameCount;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Finish();
                    return;
                }
                if (!Engine.coroutines.Contains(this)) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                return;
            }
            Finish();
        }

        void Finish()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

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

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> finished = () => true;
        public bool isDone => finished();
        /// <summary>
        /// Only 0 or 1 here; Unity reports progress in between.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        internal Action<AsyncOperation> onCompleted;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }
    }
}
