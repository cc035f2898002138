// Stand-in for Unity's ResourceManagement async operations (the engine does not run here): a handle that completes on the frame after it starts.
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>A load or instantiate in progress; yield it in a coroutine to wait for it.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly Operation op;

        internal AsyncOperationHandle(object key, Func<(bool, TObject)> run)
        {
            op = new Operation { key = key, run = run, frame = Time.frameCount };
            op.Schedule();
        }

        AsyncOperationHandle(Operation op) { this.op = op; }

        public bool IsDone => op != null && op.Poll();
        /// <summary>
        /// A default handle reports None and a default Result in this stub, while Unity's handle
        /// throws when used without an operation.
        /// </summary>
        public AsyncOperationStatus Status => IsDone ? op.status : AsyncOperationStatus.None;
        public TObject Result => op != null ? op.result : default;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) value(this); else op.completed += value; }
            remove { if (op != null) op.completed -= value; }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }

        sealed class Operation
        {
            public object key;
            public Func<(bool, TObject)> run;
            public int frame;
            public bool done;
            public AsyncOperationStatus status;
            public TObject result;
            public Action<AsyncOperationHandle<TObject>> completed;

            /// <summary>Checks once a frame (after Update) until done, so Completed fires even when nobody polls.</summary>
            public void Schedule() => Engine.Delay(0f, () => { if (!Poll()) Schedule(); });

            public bool Poll()
            {
                if (done || Time.frameCount <= frame) return done;
                done = true;
                bool ok;
                (ok, result) = run();
                status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
                if (!ok) Debug.LogError($"InvalidKeyException: No Location found for Key={key}, Type={typeof(TObject)}");
                try
                {
                    completed?.Invoke(new AsyncOperationHandle<TObject>(this));
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return true;
            }
        }
    }
}
