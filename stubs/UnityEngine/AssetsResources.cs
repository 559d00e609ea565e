// Stand-in for Unity's Resources, TextAsset, AssetBundle and AssetBundleCreateRequest
// (UnityEngine): assets are files under Assets/ (see AssetsJson.cs for the JSON asset format).
//
// Resources.Load(path[, type]) reads Assets/Resources/<path>.json (a JSON asset, or a TextAsset
// when the file names no "type" or a TextAsset is asked for), else <path>.txt / <path>.bytes (a
// TextAsset), else another file <path>.<ext> (a blank asset of the type its extension names).
// Names match without regard to case. Resources.Replacements names assets loaded in another's
// place (the host's pick of another build setting, e.g. "System/Config" -> "System/Config.QQ_HALL").
//
// An asset bundle is a folder. AssetBundle.LoadFromFileAsync(dir) opens it (the request is done at
// once; a path that is no folder gives a null assetBundle). LoadAsset(name) finds a file anywhere
// in the folder: a name ending .json/.txt/.bytes asks for that text file as a TextAsset; any other
// name "N" or "N.ext" reads N.ext.json or N.json (JSON asset), else N.txt or N.bytes (TextAsset).
// LoadAllAssets() gives one asset per file of the folder.
//
// Missing assets give placeholders (AssetLoader.CreateBlank): GameObject.Placeholder(name) for a
// prefab or untyped request, a blank instance for other types, null for tables and text files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary file shipped with the game.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset()
            : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            name = string.Empty;
        }

        internal TextAsset(byte[] bytes, string assetName)
        {
            data = bytes ?? new byte[0];
            name = assetName;
        }

        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text.
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>File lookups shared by Resources and AssetBundle.</summary>
    internal static class AssetFiles
    {
        private static readonly string[] TextExtensions = { ".txt", ".bytes" };

        /// <summary>Finds dir/relative without regard to case; null if there is no such file.</summary>
        internal static string FindFile(string dir, string relative)
        {
            string exact = Path.Combine(dir, relative);
            if (File.Exists(exact))
            {
                return exact;
            }

            string current = dir;
            string[] parts = relative.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; ++i)
            {
                if (!Directory.Exists(current))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string next = null;
                IEnumerable<string> entries = last ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        next = entry;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return parts.Length > 0 ? current : null;
        }

        /// <summary>Loads whatever one file holds, given the type the caller wants (null: any).</summary>
        internal static Object LoadAny(string file, Type wanted)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".json" || ext == ".txt" || ext == ".bytes")
            {
                return AssetLoader.LoadFile(file, wanted, name);
            }

            Type type = AssetLoader.TypeFromExtension(file);
            if (type == null || type == typeof(GameObject))
            {
                return AssetLoader.LoadFile(file, wanted, name);
            }
            return AssetLoader.Convert(AssetLoader.CreateBlank(type, name), wanted);
        }

        internal static bool IsTextName(string name)
        {
            string ext = Path.GetExtension(name).ToLowerInvariant();
            return ext == ".json" || Array.IndexOf(TextExtensions, ext) >= 0;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>Asset path -> the asset path loaded in its place.</summary>
        public static readonly Dictionary<string, string> Replacements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type wanted = systemTypeInstance ?? typeof(Object);
            string dir = Path.Combine(Application.dataPath, "Resources");
            lock (Replacements)
            {
                string other;
                if (Replacements.TryGetValue(path, out other))
                {
                    path = other;
                }
            }
            string file = null;
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                file = AssetFiles.FindFile(dir, path + ext);
                if (file != null)
                {
                    break;
                }
            }
            if (file == null)
            {
                file = FindOtherExtension(dir, path);
            }

            lock (cache)
            {
                string key = file != null ? file : "missing:" + path.ToLowerInvariant() + "|" + wanted.FullName;
                Object obj;
                if (!cache.TryGetValue(key, out obj) || obj == null)
                {
                    if (file != null)
                    {
                        obj = AssetFiles.LoadAny(file, null);
                    }
                    else
                    {
                        string name = Path.GetFileName(path);
                        obj = AssetLoader.CreateBlank(wanted, name);
                        if (obj != null)
                        {
                            Debug.Log("Resources: no asset \"" + path + "\", using a placeholder");
                        }
                    }
                    if (obj == null)
                    {
                        return null;
                    }
                    cache[key] = obj;
                }

                // A text file asked for as a TextAsset is the text even if it is a JSON asset.
                if (wanted == typeof(TextAsset) && !(obj is TextAsset) && file != null)
                {
                    return AssetLoader.LoadFile(file, typeof(TextAsset), Path.GetFileNameWithoutExtension(file));
                }
                return AssetLoader.Convert(obj, wanted);
            }
        }

        /// <summary>Forgets the loaded assets; done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            lock (cache)
            {
                cache.Clear();
            }
            return AssetOperations.Done();
        }

        private static string FindOtherExtension(string dir, string path)
        {
            string parent = Path.GetDirectoryName(path.Replace('\\', '/'));
            string stem = Path.GetFileName(path);
            string parentDir = string.IsNullOrEmpty(parent) ? dir : FindDirectory(dir, parent);
            if (parentDir == null || !Directory.Exists(parentDir))
            {
                return null;
            }
            foreach (string f in Directory.EnumerateFiles(parentDir))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }

        private static string FindDirectory(string dir, string relative)
        {
            string current = dir;
            foreach (string part in relative.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = null;
                if (!Directory.Exists(current))
                {
                    return null;
                }
                foreach (string d in Directory.EnumerateDirectories(current))
                {
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                    {
                        next = d;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }
    }

    /// <summary>A folder of assets standing for a built asset bundle.</summary>
    public class AssetBundle : Object
    {
        private readonly string folder;
        private readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(string folder)
        {
            this.folder = folder;
            name = Path.GetFileName(folder);
            foreach (string f in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
            {
                string fileName = Path.GetFileName(f);
                if (!files.ContainsKey(fileName))
                {
                    files[fileName] = f;
                }
            }
        }

        /// <summary>Opens the bundle folder at path; the request is done at once.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundle bundle = null;
            if (Directory.Exists(path))
            {
                bundle = new AssetBundle(Path.GetFullPath(path).TrimEnd('/', '\\'));
            }
            else
            {
                Debug.LogError("AssetBundle: no bundle folder at " + path);
            }
            return new AssetBundleCreateRequest(bundle);
        }

        public Object LoadAsset(string name)
        {
            lock (loaded)
            {
                Object obj;
                if (loaded.TryGetValue(name, out obj) && obj != null)
                {
                    return obj;
                }

                string file = FindAssetFile(name);
                if (file != null)
                {
                    obj = AssetFiles.IsTextName(name)
                        ? AssetLoader.LoadFile(file, typeof(TextAsset), Path.GetFileNameWithoutExtension(name))
                        : AssetFiles.LoadAny(file, null);
                    // A prefab's name never gives a text file of the same stem (a character's
                    // animation events "Character_04.json" beside "Character_04.prefab").
                    if (AssetLoader.TypeFromExtension(name) == typeof(GameObject) && !(obj is GameObject))
                    {
                        obj = null;
                        file = null;
                    }
                    else
                    {
                        Debug.Log("AssetBundle " + this.name + ": loaded \"" + name + "\"");
                    }
                }
                if (file == null)
                {
                    Type type = AssetLoader.TypeFromExtension(name);
                    obj = type == null ? null : AssetLoader.CreateBlank(type, Path.GetFileNameWithoutExtension(name));
                    if (obj == null)
                    {
                        Debug.LogWarning("AssetBundle " + this.name + ": no asset \"" + name + "\"");
                        return null;
                    }
                }
                loaded[name] = obj;
                return obj;
            }
        }

        public Object[] LoadAllAssets()
        {
            List<Object> all = new List<Object>();
            List<string> paths = new List<string>(files.Values);
            paths.Sort(StringComparer.Ordinal);
            lock (loaded)
            {
                foreach (string f in paths)
                {
                    string key = "file:" + f;
                    Object obj;
                    if (!loaded.TryGetValue(key, out obj) || obj == null)
                    {
                        obj = AssetFiles.LoadAny(f, null);
                        loaded[key] = obj;
                    }
                    if (obj != null)
                    {
                        all.Add(obj);
                    }
                }
            }
            return all.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (loaded)
            {
                loaded.Clear();
            }
        }

        /// <summary>Bytes of the folder's files (for the memory display).</summary>
        internal long SizeOnDisk()
        {
            long total = 0;
            foreach (string f in files.Values)
            {
                total += new FileInfo(f).Length;
            }
            return total;
        }

        private string FindAssetFile(string name)
        {
            string fileName = Path.GetFileName(name.Replace('\\', '/'));
            string found;
            if (AssetFiles.IsTextName(fileName))
            {
                return files.TryGetValue(fileName, out found) ? found : null;
            }

            string stem = Path.GetFileNameWithoutExtension(fileName);
            foreach (string candidate in new[] { fileName + ".json", stem + ".json", stem + ".txt", stem + ".bytes" })
            {
                if (files.TryGetValue(candidate, out found))
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>The request LoadFromFileAsync returns; opening a folder is done at once.</summary>
    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly AssetBundle bundle;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            this.bundle = bundle;
        }

        public AssetBundle assetBundle
        {
            get { return bundle; }
        }

        public override bool isDone
        {
            get { return true; }
        }

        public override float progress
        {
            get { return 1f; }
        }
    }

    /// <summary>Operations that are over as soon as they start.</summary>
    internal static class AssetOperations
    {
        private sealed class DoneOperation : AsyncOperation
        {
            public override bool isDone
            {
                get { return true; }
            }

            public override float progress
            {
                get { return 1f; }
            }
        }

        internal static AsyncOperation Done()
        {
            return new DoneOperation();
        }
    }
}
