// Stand-in for the Unity engine's scene loading. The host names the scenes it can build (AddScene, stand-in
// only API); LoadSceneAsync loads over the next frames: progress stops at 0.9 while allowSceneActivation is
// false; on activation the objects not kept by DontDestroyOnLoad are destroyed, the scene is built, its
// objects wake, and sceneLoaded is raised.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string path;
        public float progress;
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name, path;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void AddScene(string path, Action build) => scenes[path] = build;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var path = scenes.Keys.FirstOrDefault(p => p == sceneName || Path.GetFileNameWithoutExtension(p) == sceneName);
            if (path == null) return null;
            var load = new AsyncOperation { path = path };
            loads.Add(load);
            return load;
        }

        internal static void Update()
        {
            var load = loads.FirstOrDefault();
            if (load == null) return;
            if (load.progress < .9f)
            {
                load.progress = .9f;
                return;
            }
            if (!load.allowSceneActivation) return;
            loads.Remove(load);
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Engine.Destroy(g);
            int first = Engine.objects.Count;
            Engine.loading = true;
            scenes[load.path]();
            Engine.loading = false;
            foreach (var g in Engine.objects.Skip(first).ToList()) Engine.Activate(g);
            active = new Scene { name = Path.GetFileNameWithoutExtension(load.path), path = load.path };
            load.progress = 1;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset() => loads.Clear();
    }
}
