// Stand-in for the Unity engine: scenes, each built by a builder the host registers under the scene's name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// Carries only a handle and a name. Unity's Scene also has a build index, a path and a loaded
    /// state, which this stub does not keep.
    /// </summary>
    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Scene> loaded = new List<Scene>();
        private static readonly List<(string name, LoadSceneMode mode, bool unload, AsyncOperation op, int frame)> pending = new List<(string, LoadSceneMode, bool, AsyncOperation, int)>();
        private static int lastHandle;
        internal static int activeHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode, false, 1);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode, false, 2);
        /// <summary>
        /// The name is checked only against loaded scenes, so the last loaded scene can be unloaded
        /// here, leaving no active scene (handle 0). Unity refuses to unload the last loaded scene
        /// and logs a warning instead.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) => loaded.Exists(s => s.name == sceneName) ? Queue(sceneName, LoadSceneMode.Single, true, 1) : null;

        private static AsyncOperation Queue(string name, LoadSceneMode mode, bool unload, int frames)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pending.Add((name, mode, unload, op, Time.frameCount + frames));
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.frame > Time.frameCount) continue;
                pending.Remove(p);
                if (p.unload) Unload(loaded.Find(s => s.name == p.name));
                else Load(p.name, p.mode);
                p.op.readyFrame = Time.frameCount;
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.objects.ToArray())
                {
                    if (!go.destroyed && go.sceneHandle != Engine.DontDestroyScene && (object)go.transform.parent == null) Engine.DestroyNow(go);
                }
                loaded.Clear();
                Time.levelLoad = Time.now;
            }
            Scene scene = new Scene { handle = ++lastHandle, name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) activeHandle = scene.handle;
            Engine.loadingScene = scene.handle;
            Engine.suspended++;
            try
            {
                builders[name]();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            Engine.suspended--;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && go.sceneHandle == scene.handle && (object)go.transform.parent == null) Engine.Sync(go);
            }
            Engine.loadingScene = 0;
            sceneLoaded?.Invoke(scene, mode);
        }

        private static void Unload(Scene scene)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && go.sceneHandle == scene.handle && (object)go.transform.parent == null) Engine.DestroyNow(go);
            }
            loaded.RemoveAll(s => s.handle == scene.handle);
            if (activeHandle == scene.handle) activeHandle = loaded.Count > 0 ? loaded[0].handle : 0;
        }

        internal static void ResetState()
        {
            loaded.Clear();
            pending.Clear();
            activeHandle = 0;
        }
    }
}
