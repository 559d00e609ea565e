// Stand-in for Unity's serialized assets (UnityEngine): reads the JSON files that stand for the
// game's assets (tables, configs, prefabs) and makes blank placeholders for art that is missing.
//
// JSON asset format
// -----------------
// A JSON asset is one object naming its type, holding the public and [SerializeField] fields, as
// Unity's own asset file would:
//
//   Any Object (ScriptableObject, table, config...):
//     {"type": "GameTable", "name": "Game", "fields": { "Rows": [ {"Index": 1, ...} ] }}
//
//   A GameObject (prefab):
//     {"type": "GameObject", "name": "Board", "id": "board", "active": true, "layer": 0,
//      "position": [x, y, z], "rotation": [x, y, z], "scale": [x, y, z],
//      "components": [ {"type": "Board", "id": "b", "enabled": true, "fields": { ... }} ],
//      "children": [ { "name": "Node1", ... same keys as a GameObject ... } ],
//      "placeholder": true}
//     position/rotation/scale are local (rotation as Euler angles in degrees). "type" and
//     "placeholder" are read on the root only. Every key but "type" may be left out. Two
//     components of one type on an object make two components.
//
// "type" is a type name looked up across the loaded assemblies as written, then with
// "DiceClient." and "UnityEngine." before it (nested types as "Outer+Inner").
// "name" defaults to the file name without extension.
//
// Field values:
//   numbers, bools and strings as JSON; enums by name ("Test", "A, B") or number; arrays and
//   List<T> as JSON arrays; [Serializable] classes and structs as objects of their fields;
//   Vector2/3/4, Quaternion, Color, Color32, Rect either as an object of their fields
//   ({"x":1,"y":2,"z":3}) or as an array of their fields in order ([1, 2, 3]; a Color of three
//   numbers gets alpha 1).
//   A reference to an engine Object:
//     null
//     {"ref": "<id>"}              the GameObject with that id in the same prefab, or (for a
//                                  Component field) the component of the field's type on it
//     {"ref": "<id>/<Type>"}       the component of that type on the object with that id
//     {"ref": "<componentId>"}     a component given its own "id"
//     {"asset": "<path>"}          Resources.Load(path, field type) (a placeholder if missing)
//   Keys that match no field are skipped with a warning; fields not written keep the values
//   their constructor gives them.
//
// A loaded prefab is a template: it is not in any scene and its scripts do not run; Instantiate
// makes live copies of it. Unless the root says "placeholder": false it is built on a placeholder
// (GameObject.Placeholder), so whatever the file does not write stays placeholder art: asking the
// prefab, a child or a copy of it for a component or named child it lacks adds one.
//
// Missing assets: a GameObject (or no type, or a .prefab name) gives GameObject.Placeholder(name);
// a Component type gives that component on a placeholder; Texture2D, AudioClip, Material, fonts,
// atlases and other Objects give a blank instance named after the asset; tables and text (.asset,
// .json, .txt, .bytes) give null, since their content is the point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>
        /// Reads an asset file. .json: a JSON asset when its top level names a "type" and the
        /// caller did not ask for a TextAsset, else a TextAsset of the text; any other file: a
        /// TextAsset. Returns null when the asset is not of the wanted type.
        /// </summary>
        internal static Object LoadFile(string file, Type wanted, string name)
        {
            if (wanted == null)
            {
                wanted = typeof(Object);
            }

            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".json" && wanted != typeof(TextAsset))
            {
                string text = File.ReadAllText(file);
                if (IsJsonAsset(text))
                {
                    return Convert(ParseAsset(text, name, file), wanted);
                }
            }
            return Convert(new TextAsset(File.ReadAllBytes(file), name), wanted);
        }

        /// <summary>True when the text is a JSON object with a string "type" at its top level.</summary>
        internal static bool IsJsonAsset(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text, DocOptions))
                {
                    JsonElement t;
                    return doc.RootElement.ValueKind == JsonValueKind.Object
                        && doc.RootElement.TryGetProperty("type", out t)
                        && t.ValueKind == JsonValueKind.String;
                }
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static readonly JsonDocumentOptions DocOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>Builds the Object a JSON asset describes (see the format at the top).</summary>
        internal static Object ParseAsset(string json, string defaultName, string source)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, DocOptions))
            {
                JsonElement root = doc.RootElement;
                string typeName = Str(root, "type");
                Type type = FindType(typeName);
                if (type == null || !typeof(Object).IsAssignableFrom(type))
                {
                    throw new FormatException("JSON asset " + source + ": unknown asset type \"" + typeName + "\"");
                }

                string name = Str(root, "name") ?? defaultName;
                Context ctx = new Context(source);

                if (type == typeof(GameObject))
                {
                    GameObject go = BuildPrefab(root, name, ctx);
                    ctx.Fill();
                    return go;
                }

                if (typeof(Component).IsAssignableFrom(type))
                {
                    // A lone component asset is a prefab holding just that component.
                    GameObject holder = PrefabTemplate.Create(name, true);
                    Component c = AddComponentOf(holder, type);
                    JsonElement fields;
                    if (root.TryGetProperty("fields", out fields))
                    {
                        ctx.pending.Add(new KeyValuePair<object, JsonElement>(c, fields));
                    }
                    ctx.Fill();
                    return c;
                }

                Object obj = NewObject(type);
                if (obj == null)
                {
                    throw new FormatException("JSON asset " + source + ": " + type.FullName + " cannot be made");
                }
                obj.name = name;
                JsonElement f;
                if (root.TryGetProperty("fields", out f))
                {
                    ctx.pending.Add(new KeyValuePair<object, JsonElement>(obj, f));
                }
                ctx.Fill();
                return obj;
            }
        }

        /// <summary>
        /// Makes the placeholder for a missing asset: a placeholder prefab for a GameObject, a
        /// placeholder prefab's component for a Component type, else a blank instance named after
        /// the asset; null when the type has no blank form (abstract, or no constructor).
        /// </summary>
        internal static Object CreateBlank(Type wanted, string name)
        {
            if (wanted == null || wanted == typeof(Object) || wanted == typeof(GameObject))
            {
                return GameObject.Placeholder(name);
            }

            if (typeof(Component).IsAssignableFrom(wanted))
            {
                if (wanted.IsAbstract)
                {
                    return null;
                }
                GameObject holder = GameObject.Placeholder(name);
                return holder.GetComponent(wanted) ?? AddComponentOf(holder, wanted);
            }

            Object obj = NewObject(wanted);
            if (obj != null)
            {
                obj.name = name;
            }
            return obj;
        }

        /// <summary>The type a missing asset most likely is, from its file extension.</summary>
        internal static Type TypeFromExtension(string assetName)
        {
            switch (Path.GetExtension(assetName).ToLowerInvariant())
            {
                case "":
                case ".prefab":
                    return typeof(GameObject);
                case ".png":
                case ".jpg":
                case ".tga":
                case ".psd":
                    return FindType("Texture2D");
                case ".wav":
                case ".mp3":
                case ".ogg":
                    return FindType("AudioClip");
                case ".mat":
                    return FindType("Material");
                case ".anim":
                    return FindType("AnimationClip");
                default:
                    // Tables (.asset), text (.json, .txt, .bytes) and others have no blank form:
                    // their content is what the caller wants.
                    return null;
            }
        }

        /// <summary>Returns obj if it fits the wanted type; a prefab asked for as a component gives that component.</summary>
        internal static Object Convert(Object obj, Type wanted)
        {
            if (obj == null || wanted == null || wanted.IsInstanceOfType(obj))
            {
                return obj;
            }
            GameObject go = obj as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(wanted))
            {
                return go.GetComponent(wanted);
            }
            Component c = obj as Component;
            if (c != null && wanted == typeof(GameObject))
            {
                return c.gameObject;
            }
            return null;
        }

        /// <summary>Finds a type by name across loaded assemblies: as written, then DiceClient.X, then UnityEngine.X.</summary>
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            lock (typeCache)
            {
                Type cached;
                if (typeCache.TryGetValue(name, out cached))
                {
                    return cached;
                }

                Type found = null;
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (string candidate in new[] { name, "DiceClient." + name, "UnityEngine." + name })
                {
                    foreach (Assembly asm in assemblies)
                    {
                        found = asm.GetType(candidate, false);
                        if (found != null)
                        {
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                if (found != null)
                {
                    typeCache[name] = found;
                }
                return found;
            }
        }

        private static Object NewObject(Type type)
        {
            if (type.IsAbstract)
            {
                return null;
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return (Object)Activator.CreateInstance(type, true);
            }
            if (type.Name == "Texture2D")
            {
                return MakeTexture(2, 2);
            }
            return null;
        }

        /// <summary>A blank texture of the given size.</summary>
        internal static Texture2D MakeTexture(int width, int height)
        {
            return new Texture2D(width, height, TextureFormat.RGBA32, false);
        }

        private static Component AddComponentOf(GameObject go, Type type)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            return go.AddComponent(type);
        }

        private static string Str(JsonElement obj, string key)
        {
            JsonElement v;
            if (obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String)
            {
                return v.GetString();
            }
            return null;
        }

        // ---- prefabs ----

        private sealed class Context
        {
            public readonly string source;
            public readonly Dictionary<string, Object> ids = new Dictionary<string, Object>();
            public readonly List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();

            public Context(string source)
            {
                this.source = source;
            }

            // Fields are filled once every object of the asset exists, so references can point
            // forwards as well as backwards.
            public void Fill()
            {
                foreach (KeyValuePair<object, JsonElement> p in pending)
                {
                    FillFields(p.Key, p.Value, this);
                }
                pending.Clear();
            }
        }

        private static GameObject BuildPrefab(JsonElement root, string name, Context ctx)
        {
            JsonElement ph;
            bool placeholder = !(root.TryGetProperty("placeholder", out ph) && ph.ValueKind == JsonValueKind.False);
            GameObject go = PrefabTemplate.Create(name, placeholder);
            BuildInto(go, root, ctx);
            return go;
        }

        private static void BuildInto(GameObject go, JsonElement e, Context ctx)
        {
            string id = Str(e, "id");
            if (id != null)
            {
                ctx.ids[id] = go;
            }

            JsonElement v;
            if (e.TryGetProperty("layer", out v) && v.ValueKind == JsonValueKind.Number)
            {
                go.layer = v.GetInt32();
            }
            if (e.TryGetProperty("position", out v))
            {
                go.transform.localPosition = (Vector3)ReadValue(v, typeof(Vector3), ctx);
            }
            if (e.TryGetProperty("rotation", out v))
            {
                go.transform.localRotation = Quaternion.Euler((Vector3)ReadValue(v, typeof(Vector3), ctx));
            }
            if (e.TryGetProperty("scale", out v))
            {
                go.transform.localScale = (Vector3)ReadValue(v, typeof(Vector3), ctx);
            }

            if (e.TryGetProperty("components", out v) && v.ValueKind == JsonValueKind.Array)
            {
                // Two entries of one type make two components.
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    string typeName = Str(ce, "type");
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogWarning("JSON asset " + ctx.source + ": unknown component type \"" + typeName + "\" on " + go.name);
                        continue;
                    }
                    Component c = type == typeof(Transform) ? go.transform : go.FindComponent(type);
                    if (c == null || c.GetType() != type || claimed.Contains(c))
                    {
                        c = AddComponentOf(go, type);
                    }
                    claimed.Add(c);
                    string cid = Str(ce, "id");
                    if (cid != null)
                    {
                        ctx.ids[cid] = c;
                    }
                    if (id != null)
                    {
                        ctx.ids[id + "/" + type.Name] = c;
                    }
                    JsonElement en;
                    Behaviour b = c as Behaviour;
                    if (b != null && ce.TryGetProperty("enabled", out en) && (en.ValueKind == JsonValueKind.True || en.ValueKind == JsonValueKind.False))
                    {
                        b.enabled = en.GetBoolean();
                    }
                    JsonElement fields;
                    if (ce.TryGetProperty("fields", out fields))
                    {
                        ctx.pending.Add(new KeyValuePair<object, JsonElement>(c, fields));
                    }
                }
            }

            if (e.TryGetProperty("children", out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement ch in v.EnumerateArray())
                {
                    GameObject child = new GameObject(Str(ch, "name") ?? "GameObject", false, go.transform);
                    BuildInto(child, ch, ctx);
                }
            }

            if (e.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False)
            {
                go.SetActive(false);
            }
        }

        private static Object ResolveRef(string key, Type fieldType, Context ctx)
        {
            Object target;
            if (!ctx.ids.TryGetValue(key, out target))
            {
                int slash = key.LastIndexOf('/');
                if (slash > 0 && ctx.ids.TryGetValue(key.Substring(0, slash), out target))
                {
                    GameObject owner = target as GameObject ?? ((Component)target).gameObject;
                    Type ct = FindType(key.Substring(slash + 1));
                    target = ct == null ? null : owner.GetComponent(ct);
                }
                else
                {
                    target = null;
                }
            }
            if (target == null)
            {
                Debug.LogWarning("JSON asset " + ctx.source + ": no object with id \"" + key + "\"");
                return null;
            }

            if (fieldType.IsInstanceOfType(target))
            {
                return target;
            }
            GameObject go = target as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(fieldType))
            {
                return fieldType == typeof(Transform) ? go.transform : go.GetComponent(fieldType);
            }
            Component c = target as Component;
            if (c != null)
            {
                if (fieldType == typeof(GameObject))
                {
                    return c.gameObject;
                }
                if (typeof(Component).IsAssignableFrom(fieldType))
                {
                    return c.gameObject.GetComponent(fieldType);
                }
            }
            Debug.LogWarning("JSON asset " + ctx.source + ": \"" + key + "\" is not a " + fieldType.Name);
            return null;
        }

        // ---- fields ----

        /// <summary>The serialized fields of a type: public ones and [SerializeField] ones, base classes included.</summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            HashSet<string> seen = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !seen.Add(f.Name))
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        list.Add(f);
                    }
                }
            }
            return list;
        }

        private static FieldInfo FindField(List<FieldInfo> fields, string name)
        {
            foreach (FieldInfo f in fields)
            {
                if (f.Name == name)
                {
                    return f;
                }
            }
            foreach (FieldInfo f in fields)
            {
                if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }

        private static void FillFields(object target, JsonElement fields, Context ctx)
        {
            if (fields.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            List<FieldInfo> list = SerializedFields(target.GetType());
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = FindField(list, p.Name);
                if (f == null)
                {
                    Debug.LogWarning("JSON asset " + ctx.source + ": " + target.GetType().Name + " has no field \"" + p.Name + "\"");
                    continue;
                }
                f.SetValue(target, ReadValue(p.Value, f.FieldType, ctx));
            }
        }

        private static object ReadValue(JsonElement e, Type t, Context ctx)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }

            if (typeof(Object).IsAssignableFrom(t))
            {
                string key = Str(e, "ref");
                if (key != null)
                {
                    return ResolveRef(key, t, ctx);
                }
                string path = Str(e, "asset");
                if (path != null)
                {
                    return Resources.Load(path, t);
                }
                throw new FormatException("JSON asset " + ctx.source + ": a " + t.Name + " must be null, {\"ref\":...} or {\"asset\":...}");
            }

            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.Number)
                {
                    return e.GetDouble() != 0;
                }
                return e.GetBoolean();
            }
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(t, e.GetString(), true);
                }
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (t == typeof(char) && e.ValueKind == JsonValueKind.String)
                {
                    string s = e.GetString();
                    return s.Length > 0 ? s[0] : '\0';
                }
                double d = e.ValueKind == JsonValueKind.String
                    ? double.Parse(e.GetString(), CultureInfo.InvariantCulture)
                    : e.GetDouble();
                if (t == typeof(char))
                {
                    return (char)d;
                }
                return System.Convert.ChangeType(t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? d : Math.Round(d), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                List<object> items = ReadList(e, et, ctx);
                Array arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; ++i)
                {
                    arr.SetValue(items[i], i);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in ReadList(e, et, ctx))
                {
                    list.Add(item);
                }
                return list;
            }

            // A [Serializable] class or struct, or one of the engine's value types.
            object value = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            if (e.ValueKind == JsonValueKind.Array)
            {
                FillInOrder(value, e, ctx);
            }
            else
            {
                FillFields(value, e, ctx);
            }
            return value;
        }

        private static List<object> ReadList(JsonElement e, Type elementType, Context ctx)
        {
            List<object> items = new List<object>();
            if (e.ValueKind != JsonValueKind.Array)
            {
                throw new FormatException("JSON asset " + ctx.source + ": expected an array of " + elementType.Name);
            }
            foreach (JsonElement item in e.EnumerateArray())
            {
                items.Add(ReadValue(item, elementType, ctx));
            }
            return items;
        }

        // [1, 2, 3] for a Vector3 and the like: the public instance fields in declared order.
        private static void FillInOrder(object value, JsonElement e, Context ctx)
        {
            FieldInfo[] fields = value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
            int i = 0;
            foreach (JsonElement item in e.EnumerateArray())
            {
                if (i >= fields.Length)
                {
                    break;
                }
                fields[i].SetValue(value, ReadValue(item, fields[i].FieldType, ctx));
                ++i;
            }
            if (value is Color && i == 3)
            {
                value.GetType().GetField("a").SetValue(value, 1f);
            }
        }
    }

    /// <summary>
    /// Prefab assets are templates outside any scene whose scripts do not run. By default one is
    /// built on a placeholder (GameObject.Placeholder), so the parts the file does not write stay
    /// placeholder art; "placeholder": false makes a plain template (GameObject.Template).
    /// </summary>
    internal static class PrefabTemplate
    {
        internal static GameObject Create(string name, bool placeholder)
        {
            return placeholder ? GameObject.Placeholder(name) : GameObject.Template(name);
        }
    }
}
