// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes that the host registers by
// build index, loaded by running their build and then waking every object in it, as the engine does
// when it deserializes a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int handle;

        public int buildIndex { get; internal set; }
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return SceneManager.Roots().Where(r => r.ownScene.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> builds = new Dictionary<int, (string, Action)>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static int nextHandle = 2;
        static Scene activeScene = new Scene { handle = 1, buildIndex = -1, name = "Untitled" };
        static AsyncOperation pending;
        static int pendingIndex;

        internal static readonly Scene dontDestroyOnLoadScene = new Scene { handle = 0, buildIndex = -1, name = "DontDestroyOnLoad" };
        internal static bool building;

        /// <summary>
        /// Raised after a loaded scene's objects have woken, before their Start.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// The host names what builds each scene of the build settings.
        /// </summary>
        public static void AddToBuild(int buildIndex, string name, Action build)
        {
            builds[buildIndex] = (name, build);
        }

        public static Scene GetActiveScene() => activeScene;

        /// <summary>
        /// Loads at the start of the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            pending = new AsyncOperation { progress = 0.9f };
            pendingIndex = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            pending = new AsyncOperation();
            pendingIndex = sceneBuildIndex;
            return pending;
        }

        internal static void AdvanceLoading()
        {
            if (pending != null && pending.progress < 0.9f)
            {
                // Progress rises by a fixed 0.3 on each advance, whatever the scene holds, going
                // 0, 0.3, 0.6 and then 0.9, where Math.Min holds it; in Unity it follows the real
                // loading work.
                pending.progress = Math.Min(0.9f, pending.progress + 0.3f);
            }
        }

        internal static void ActivateDueScene()
        {
            if (pending == null || pending.progress < 0.9f || !pending.allowSceneActivation)
            {
                return;
            }
            AsyncOperation op = pending;
            pending = null;
            Load(pendingIndex);
            op.progress = 1f;
            op.isDone = true;
        }

        /// <summary>
        /// Every root not kept by DontDestroyOnLoad goes; the new scene is built, then woken.
        /// </summary>
        static void Load(int buildIndex)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (root.ownScene != dontDestroyOnLoadScene)
                {
                    PlayerLoop.DestroyNow(root);
                }
            }
            (string name, Action build) = builds[buildIndex];
            activeScene = new Scene { handle = nextHandle++, buildIndex = buildIndex, name = name };
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            PlayerLoop.Wake(roots.Where(r => r.ownScene == activeScene).ToArray());
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }

        #region Roots
        internal static void AddRoot(GameObject go)
        {
            roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        internal static void SetRootIndex(GameObject go, int index)
        {
            roots.Remove(go);
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
        }

        internal static IEnumerable<GameObject> Roots() => roots.ToArray();

        /// <summary>
        /// Every object of every loaded scene, depth first.
        /// </summary>
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            var all = new List<GameObject>();
            void Walk(Transform t)
            {
                all.Add(t.gameObject);
                foreach (Transform child in t.children)
                {
                    Walk(child);
                }
            }
            foreach (GameObject root in roots)
            {
                Walk(root.transform);
            }
            return all;
        }
        #endregion
    }
}
