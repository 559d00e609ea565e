// Stand-in for Unity's Application, Screen, QualitySettings, RenderSettings, LayerMask, GUI and
// Profiler (UnityEngine): a desktop player on this machine, with the game's folders on disk.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Korean = 23,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4,
    }

    /// <summary>
    /// Paths: dataPath is the folder in DICE_ASSETS if set, else the Assets folder next to
    /// DiceClient.sln (looked for upwards from the current directory, then from the program's
    /// folder). persistentDataPath is DICE_PERSISTENT if set, else ~/.local/share/DiceClient; it
    /// is created on first use. Both are read again on each call so tests can switch them.
    /// </summary>
    public static class Application
    {
        private static string foundDataPath;

        /// <summary>The platform the game sees; a desktop player unless a test sets another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        /// <summary>The system language the game sees; settable for tests.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// Always false in this stub, unlike Unity, where this is true when running inside the
        /// editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool isConsolePlatform { get { return false; } }

        /// <summary>
        /// Always true in this stub, whereas Unity reports false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static bool runInBackground { get; set; }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static NetworkReachability internetReachability
        {
            // A fixed value in this stub; Unity reports the device's actual network state,
            // including NotReachable.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static string dataPath
        {
            get
            {
                string env = System.Environment.GetEnvironmentVariable("DICE_ASSETS");
                if (!string.IsNullOrEmpty(env))
                {
                    return Path.GetFullPath(env).TrimEnd('/', '\\');
                }

                if (foundDataPath == null)
                {
                    string root = FindCheckout(Directory.GetCurrentDirectory()) ?? FindCheckout(AppContext.BaseDirectory);
                    foundDataPath = Path.Combine(root ?? Directory.GetCurrentDirectory(), "Assets");
                }
                return foundDataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static string persistentDataPath
        {
            get
            {
                string dir = System.Environment.GetEnvironmentVariable("DICE_PERSISTENT");
                if (string.IsNullOrEmpty(dir))
                {
                    string home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                    dir = Path.Combine(home, ".local", "share", "DiceClient");
                }
                dir = Path.GetFullPath(dir).TrimEnd('/', '\\');
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Debug.Log("Application.ExternalCall " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }

        public static void OpenURL(string url)
        {
            // Only logs in this stub; Unity opens the URL with the system's default handler.
            Debug.Log("Application.OpenURL " + url);
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }

        private static string FindCheckout(string start)
        {
            if (string.IsNullOrEmpty(start))
            {
                return null;
            }

            DirectoryInfo dir = new DirectoryInfo(start);
            while (dir != null)
            {
                if (File.Exists(Path.Combine(dir.FullName, "DiceClient.sln")))
                {
                    return dir.FullName;
                }
                dir = dir.Parent;
            }
            return null;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A 1280x720 window; SetResolution changes the numbers.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static bool fullScreen { get; private set; }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The new values take effect at once in this stub; Unity applies a resolution change at
        /// the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int level;

        /// <summary>
        /// Only stores the index and ignores applyExpensiveChanges in this stub; Unity also applies
        /// the level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }

        public static int GetQualityLevel()
        {
            return level;
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }

        public static Color fogColor { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; }
    }

    public struct LayerMask
    {
        // The layer names the game's project defines (eLayer in the game lists the same order).
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Node", "Dice", "Loading", "Pawn", "UIEffect", "Map", "UIBg", "UIFront",
            "DicePreview", "Obstacle",
        };

        public static int NameToLayer(string layerName)
        {
            if (layerName == "AniEventEditor")
            {
                return 31;
            }
            return Array.IndexOf(names, layerName);
        }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Memory figures taken from the .NET garbage collector.</summary>
    public static class Profiler
    {
        public static uint GetMonoHeapSize()
        {
            return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes);
        }

        public static uint GetMonoUsedSize()
        {
            return Clamp(GC.GetTotalMemory(false));
        }

        public static uint GetTotalAllocatedMemory()
        {
            return Clamp(GC.GetTotalMemory(false));
        }

        public static uint GetTotalReservedMemory()
        {
            return Clamp(GC.GetGCMemoryInfo().TotalCommittedBytes);
        }

        public static uint GetTotalUnusedReservedMemory()
        {
            long unused = GC.GetGCMemoryInfo().TotalCommittedBytes - GC.GetTotalMemory(false);
            return Clamp(Math.Max(0, unused));
        }

        public static int GetRuntimeMemorySize(Object o)
        {
            AssetBundle bundle = o as AssetBundle;
            if (bundle != null)
            {
                return (int)Math.Min(int.MaxValue, bundle.SizeOnDisk());
            }
            // Any other object counts as a fixed 256 bytes in this stub, unlike Unity, which
            // measures the object's own memory.
            return o == null ? 0 : 256;
        }

        private static uint Clamp(long value)
        {
            return (uint)Math.Min(uint.MaxValue, Math.Max(0, value));
        }
    }
}
