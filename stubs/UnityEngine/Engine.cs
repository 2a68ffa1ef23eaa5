// Stand-in for Unity's player loop (Unity engine): frames, messages found by name, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static bool building;
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, bool), (MethodInfo method, int args)> methods =
            new Dictionary<(Type, string, bool), (MethodInfo, int)>();
        static int assetDepth;
        static float fixedLeft;

        public static List<Exception> Errors { get; } = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        // Every live scene GameObject (not assets), in creation order, active or not.
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        internal static event Action Tick;

        internal static event Action Resetting;

        // Objects made inside build are assets (prefabs): outside the scene, no messages.
        public static GameObject Asset(Func<GameObject> build)
        {
            assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                assetDepth--;
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60f); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            float scaled = dt * Time.timeScale;
            Time.time += scaled;
            Time.deltaTime = Time.fixedDeltaTime;
            // Catch-up fixed steps have no cap here, unlike Unity, which limits them through
            // Time.maximumDeltaTime.
            for (fixedLeft += scaled; Time.timeScale > 0f && fixedLeft >= Time.fixedDeltaTime - 1e-5f; fixedLeft -= Time.fixedDeltaTime)
            {
                StartNew();
                // Physics is simulated before FixedUpdate here; Unity runs the FixedUpdate scripts
                // first and simulates afterwards.
                Safe(() => Physics2D.Simulate(Time.fixedDeltaTime));
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = scaled;
            StartNew();
            // Only Update is broadcast each frame; Unity also sends LateUpdate after Update and
            // coroutines, which this loop never does.
            Broadcast("Update");
            Coroutine.StepAll(false);
            Safe(() => Tick?.Invoke());
            Coroutine.StepAll(true);
            for (int i; (i = destroys.FindIndex(d => d.due <= Time.time + 1e-4f)) >= 0;)
            {
                var obj = destroys[i].obj;
                destroys.RemoveAt(i);
                DestroyNow(obj);
            }
            SceneManager.LoadPending();
            Input.EndFrame();
        }

        // Tests call this between tests: no objects, prefs, time, input or pending loads; builders and prefabs stay.
        public static void Reset()
        {
            objects.ToList().ForEach(DestroyNow);
            objects.Clear();
            Safe(() => Resetting?.Invoke());
            destroys.Clear();
            routines.Clear();
            fixedLeft = 0f;
            assetDepth = 0;
            building = QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            SceneManager.Reset();
            Resources.Reset();
            Errors.Clear();
        }

        // Calls `message` (one parameter, or none when arg is null) on every enabled MonoBehaviour of go.
        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.enabled && !b.destroyed)
                {
                    Call(b, message, arg);
                }
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            go.asset = assetDepth > 0;
            if (!go.asset)
            {
                objects.Add(go);
            }
        }

        internal static void QueueDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (!obj.destroyed)
            {
                if (obj is GameObject go)
                {
                    go.DestroyNow();
                }
                else if (obj is Component c)
                {
                    c.DestroyNow();
                }
                else
                {
                    obj.destroyed = true;
                }
            }
        }

        // Scene load: drop what DontDestroyOnLoad did not keep, build (Awake deferred), then Awake/OnEnable.
        internal static void Build(Action builder)
        {
            objects.Where(go => go.transform.parentTransform is null && !go.keep).ToList().ForEach(DestroyNow);
            building = true;
            Safe(builder);
            building = false;
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    go.Activate(true);
                }
            }
        }

        // The most derived declaration of the message, any access; exceptions are reported and the loop goes on.
        internal static object Call(Behaviour b, string message, object arg = null)
        {
            var key = (b.GetType(), message, arg != null);
            if (!methods.TryGetValue(key, out var found))
            {
                for (var t = key.Item1; t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                {
                    var all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == message).ToArray();
                    if (all.Length > 0)
                    {
                        var m = all.FirstOrDefault(x => x.GetParameters().Length == (arg != null ? 1 : 0))
                            ?? all.FirstOrDefault(x => x.GetParameters().Length == 0);
                        found = (m, m?.GetParameters().Length ?? 0);
                        break;
                    }
                }
                methods[key] = found;
            }
            try
            {
                return found.method?.Invoke(b, found.args == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        static IEnumerable<Behaviour> Live() =>
            objects.ToArray().SelectMany(go => go.components.ToArray().OfType<Behaviour>()
                .Where(b => b.awoken && b.enabled && !b.destroyed && go.activeInHierarchy));

        static void StartNew()
        {
            foreach (var b in Live().Where(b => !b.started))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in Live().Where(b => b.started))
            {
                Call(b, message);
            }
        }
    }
}
