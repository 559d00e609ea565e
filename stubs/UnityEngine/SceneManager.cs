// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are not files here
// but builders in SceneManager.SceneTable (name -> code that makes the scene's root GameObjects),
// which the host fills as the build's scene list would. Loading a scene (Single) destroys every
// root object that DontDestroyOnLoad did not keep, then runs the builder; Additive keeps them.
// The scene's scripts get Awake/OnEnable once the builder is done (so fields the builder sets are
// there first), and Start on the frame. Loads happen at the start of the next Engine.Step; an
// async load reaches progress 0.9 on the next frame and finishes on the first frame after that on
// which allowSceneActivation is true (later loads wait behind it).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name; }
        }

        public bool isLoaded
        {
            get { return m_Name != null && SceneManager.IsLoaded(m_Name); }
        }

        public bool IsValid()
        {
            return m_Name != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.RootsSnapshot())
            {
                if (go.m_Scene == m_Name)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>The host's scene list: scene name -> builder of the scene's root objects.</summary>
        public static Dictionary<string, Action> SceneTable = new Dictionary<string, Action>();

        private const string StartScene = "";
        private static readonly List<string> s_Loaded = new List<string> { StartScene };
        private static string s_Active = StartScene;
        private static string s_Building;
        private static readonly List<SceneLoadOperation> s_Loads = new List<SceneLoadOperation>();

        private sealed class SceneLoadOperation : AsyncOperation
        {
            public string scene;
            public LoadSceneMode mode;
            public int frame;
            public bool sync;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static Scene GetSceneByName(string name)
        {
            return s_Loaded.Contains(name) ? new Scene(name) : default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !s_Loaded.Contains(scene.name))
            {
                Debug.LogError("SetActiveScene: the scene is not loaded");
                return false;
            }
            s_Active = scene.name;
            return true;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneLoadOperation op = Queue(sceneName, mode);
            if (op != null)
            {
                op.sync = true;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Queue(sceneName, mode);
        }

        private static SceneLoadOperation Queue(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !SceneTable.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in the scene table");
                return null;
            }
            SceneLoadOperation op = new SceneLoadOperation();
            op.scene = sceneName;
            op.mode = mode;
            op.frame = Time.frameCount;
            s_Loads.Add(op);
            return op;
        }

        internal static bool IsLoaded(string name)
        {
            return s_Loaded.Contains(name);
        }

        internal static string SceneForNewObjects()
        {
            return s_Building ?? s_Active;
        }

        /// <summary>Called by Engine.Step at the start of a frame.</summary>
        internal static void ProcessLoads()
        {
            while (s_Loads.Count > 0)
            {
                SceneLoadOperation op = s_Loads[0];
                if (op.frame >= Time.frameCount)
                {
                    break;
                }
                if (!op.sync)
                {
                    op.m_Progress = 0.9f;
                    if (!op.allowSceneActivation)
                    {
                        break;
                    }
                }
                s_Loads.RemoveAt(0);
                Load(op.scene, op.mode);
                op.m_Progress = 1f;
                op.m_IsDone = true;
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            Action builder;
            if (!SceneTable.TryGetValue(sceneName, out builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in the scene table");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Engine.RootsSnapshot())
                {
                    if (!root.m_KeepOnLoad)
                    {
                        Engine.DestroyNow(root);
                    }
                }
                s_Loaded.Clear();
                Time.LevelLoaded();
            }
            s_Loaded.Add(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = sceneName;
            }

            s_Building = sceneName;
            Engine.s_Suspend++;
            try
            {
                if (builder != null)
                {
                    builder();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Engine.s_Suspend--;
                s_Building = null;
            }
            foreach (GameObject root in Engine.RootsSnapshot())
            {
                Engine.RefreshTree(root);
            }
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Loaded.Add(StartScene);
            s_Active = StartScene;
            s_Building = null;
            s_Loads.Clear();
        }
    }
}
