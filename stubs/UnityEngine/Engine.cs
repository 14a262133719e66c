// Stand-in for the Unity engine's player loop (stand-in only API): the host calls Step once a frame; it runs
// Start, Update, the coroutines and the registered per-frame work (tweens), and the life-cycle messages
// (Awake, OnEnable, OnDisable, OnDestroy, OnApplicationQuit) sent by activation and destruction.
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
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        internal static event Action onFrame;

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManager.Update();
            foreach (var b in Behaviours().Where(b => b.awoken && !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) Engine.StartCoroutine((MonoBehaviour)b, routine, null);
            }
            // Only Start and Update reach behaviours each Step. Unity also calls FixedUpdate and
            // LateUpdate every frame, which no Step here ever sends.
            foreach (var b in Behaviours().Where(b => b.started && b.isActiveAndEnabled))
                Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c)) Advance(c);
            onFrame?.Invoke();
        }

        public static void Quit()
        {
            foreach (var b in Behaviours()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) Destroy(g);
            coroutines.Clear();
            SceneManager.Reset();
            Time.Reset();
        }

        static Behaviour[] Behaviours() => objects.Where(g => !g.destroyed).SelectMany(g => g.components).OfType<Behaviour>().ToArray();

        internal static IEnumerable<GameObject> Subtree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Subtree(c.gameObject)));

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        static object Call(Behaviour b, string message)
        {
            try
            {
                return b.destroyed ? null : Method(b.GetType(), message)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
                return null;
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.onEnabled || b.destroyed) return;
            b.onEnabled = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Call(b, "OnDisable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (var g in Subtree(root).ToList())
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                    if (!g.destroyed && g.activeInHierarchy) Wake(b);
        }

        internal static void Deactivate(List<GameObject> wereActive)
        {
            foreach (var g in wereActive)
            {
                StopCoroutines(c => c.owner.gameObject == g);
                foreach (var b in g.components.OfType<Behaviour>().ToList()) Disable(b);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                    StopCoroutines(r => r.owner == b);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var root = obj as GameObject ?? ((Component)obj).gameObject;
            var all = Subtree(root).ToList();
            Deactivate(all.Where(g => g.activeInHierarchy).ToList());
            foreach (var g in all)
            {
                foreach (var b in g.components.OfType<Behaviour>().Where(b => b.awoken).ToList()) Call(b, "OnDestroy");
                g.destroyed = true;
                g.components.ForEach(x => x.destroyed = true);
                objects.Remove(g);
            }
            root.transform.parent?.children.Remove(root.transform);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame >= Time.frameCount) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= c.until;
                case Coroutine other: return other.done;
                // Any other yielded value resumes the coroutine on the next Step after Update.
                // Unity resumes WaitForEndOfFrame later in the same frame.
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                var e = c.stack.Peek();
                bool next;
                try
                {
                    next = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                    break;
                }
                if (!next)
                {
                    c.stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = e.Current;
                c.frame = Time.frameCount;
                if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
                if (c.wait is WaitForSecondsRealtime r) c.until = Time.realtimeSinceStartup + r.seconds;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }
    }
}
