// Stand-in for Unity's player loop (the engine does not run here): the host (the example or a test) drives frames with Engine.Step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        internal static Scene dontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        internal static Scene assetScene = new Scene("Assets", -2);
        static float fixedTimeLeft;

        internal class Timer
        {
            public float due, repeat;
            public Action action;
            public MonoBehaviour owner;
            public string method;
        }

        /// <summary>What each scene holds: the host registers a builder a scene name, run when the scene loads (scenes are not written here).</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        /// <summary>The built assets by path or key, for Resources.Load and Addressables: the host fills it as Unity's build would.</summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>True once the game asked to quit (Application.Quit): the host loop ends.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Makes a prefab: an object kept among the assets, outside every scene, that never wakes itself and is cloned by Instantiate.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.scene = assetScene;
            return prefab;
        }

        /// <summary>Runs one frame of the given length in seconds, in Unity's order.</summary>
        public static void Step(float seconds = 1f / 60f)
        {
            UseContext();
            Time.Advance(seconds);
            fixedTimeLeft += Time.deltaTime;
            while (fixedTimeLeft >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                RunStarts();
                ForEachRunning("FixedUpdate");
            }
            RunStarts();
            ForEachRunning("Update");
            context.Drain();
            RunTimers();
            ResumeCoroutines();
            ForEachRunning("LateUpdate");
            SceneManager.LoadPending();
            foreach (var obj in pendingDestroy.ToList()) DestroyNow(obj);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs frames of the given length until the given game time has passed.</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (float passed = 0f; passed < seconds - 1e-5f; passed += frame) Step(Math.Min(frame, seconds - passed));
        }

        /// <summary>Runs frames until the condition holds, letting real time pass for the network; false after the real-time limit.</summary>
        public static bool RunUntil(Func<bool> condition, float realSecondsLimit = 10f, float frame = 1f / 60f)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > realSecondsLimit) return false;
                Step(frame);
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Delivers an engine message (such as OnTriggerEnter2D) to every script on the object, as the physics engine does.</summary>
        public static void Send(GameObject target, string message, object argument = null)
        {
            foreach (var behaviour in target.GetComponents<MonoBehaviour>()) Call(behaviour, message, argument);
        }

        /// <summary>Destroys every object and forgets all time, timers and coroutines, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            timers.Clear();
            pendingStart.Clear();
            SceneBuilders.Clear();
            fixedTimeLeft = 0f;
            QuitRequested = false;
            Time.ResetClock();
            SceneManager.ResetScenes();
            Unity.Services.Core.UnityServices.Reset();
        }

        static void UseContext()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static void Call(MonoBehaviour behaviour, string name, object argument = null)
        {
            UseContext();
            var method = Method(behaviour.GetType(), name);
            if (method == null || !behaviour) return;
            object result;
            try
            {
                result = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message is logged and the frame goes on, as in Unity.
                // Here it is logged with the Error type, where Unity's Debug.LogException uses the
                // Exception type.
                Debug.LogError(e.InnerException);
                return;
            }
            // Any message whose method returns an IEnumerator becomes a coroutine here when its
            // object is active. Unity runs only Start and event messages such as the collision and
            // trigger ones as coroutines, and reports an error for Awake, Update and the like.
            if (result is System.Collections.IEnumerator routine && behaviour.gameObject.activeInHierarchy) behaviour.StartCoroutine(routine);
        }

        internal static void ApplyActivation(Transform root)
        {
            foreach (var t in root.Subtree().ToList())
            {
                foreach (var component in t.gameObject.components.ToList()) ApplyActivation(component);
            }
        }

        internal static void ApplyActivation(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || behaviour.destroyed) return;
            GameObject go = behaviour.gameObject;
            if (go.activeInHierarchy && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Object.FillSerialized(behaviour);
                Call(behaviour, "Awake");
            }
            bool on = go.activeInHierarchy && behaviour.enabled && !behaviour.destroyed;
            if (on && !behaviour.running)
            {
                behaviour.running = true;
                Call(behaviour, "OnEnable");
                if (!behaviour.started) pendingStart.Add(behaviour);
            }
            else if (!on && behaviour.running)
            {
                behaviour.running = false;
                Call(behaviour, "OnDisable");
            }
            if (!go.activeInHierarchy) coroutines.RemoveAll(c => c.owner == behaviour);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var behaviour in batch.Where(b => b.running && !b.started))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
        }

        static void ForEachRunning(string message)
        {
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.running && behaviour.started && Method(behaviour.GetType(), message) != null) Call(behaviour, message);
                }
            }
        }

        internal static void Delay(float seconds, Action action, MonoBehaviour owner = null, string method = null, float repeat = 0f)
        {
            timers.Add(new Timer { due = Time.time + seconds, action = action, owner = owner, method = method, repeat = repeat });
        }

        static void RunTimers()
        {
            foreach (var timer in timers.Where(t => t.due <= Time.time).OrderBy(t => t.due).ToList())
            {
                if (!timers.Contains(timer)) continue;
                if (timer.repeat > 0f) timer.due += timer.repeat;
                else timers.Remove(timer);
                if (timer.owner is null || timer.owner) timer.action();
            }
        }

        static void ResumeCoroutines()
        {
            foreach (var routine in coroutines.ToList())
            {
                if (coroutines.Contains(routine) && routine.Ready()) routine.Advance();
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.Subtree().Reverse().ToList())
                {
                    foreach (var component in t.gameObject.components.OrderBy(c => c is Transform).ToList()) DestroyComponent(component);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component component)
            {
                if (component is Transform) return;
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.running)
                {
                    behaviour.running = false;
                    Call(behaviour, "OnDisable");
                }
                coroutines.RemoveAll(c => c.owner == behaviour);
                behaviour.CancelInvoke();
                if (behaviour.awoken) Call(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }

        /// <summary>
        /// Only Post is overridden, so Send falls through to the base SynchronizationContext and
        /// runs the callback at once on the calling thread. Unity's context runs it on the main
        /// thread and makes another thread wait for that.
        /// </summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (queue) queue.Enqueue((callback, state));
            }

            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback callback, object state) item;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        item = queue.Dequeue();
                    }
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }
    }
}
