// Stand-in for Unity's object copying (UnityEngine): Instantiate and the placeholder fill.
// Instantiate copies a GameObject tree with its components. Of each component it copies what
// Unity serializes: fields that are public or [SerializeField] (not static, readonly or
// [NonSerialized]) of a serializable type - numbers, bools, enums, strings, structs, engine
// Objects, [Serializable] classes, and one-level arrays and List<T> of those. Engine Objects are
// copied as references, remapped to the copy when they point inside the copied tree; strings and
// structs by value; arrays, lists and [Serializable] classes as new copies (as Unity does, a null
// one comes out empty / new, a null string as ""). Other fields keep what the constructor gives.
// The copy's scripts then get Awake/OnEnable at once, before Instantiate returns.
// The placeholder fill rules are at the top of Core.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree for Instantiate in two passes, and fills the empty serialized
    /// fields of placeholder components. Clone walks the source tree with CopyTree, which creates
    /// each object and component and records source-to-copy pairs in one map. It then copies each
    /// component's serialized fields through CopyFields and CopyValue, which look in that map so
    /// references into the tree point at the copy. Engine.s_Suspend is raised while copying and
    /// lowered in a finally block before Engine.RefreshTree runs on the clone. SerializedFields and
    /// IsSerializable decide which fields count and cache their answers per type.
    /// FillPlaceholderFields gives null fields blank children, arrays, lists or new instances, and
    /// a static depth counter and type stack stop it from re-entering.
    /// </summary>
    internal static class CoreCloner
    {
        /// <summary>
        /// Arrays, lists and classes nested this deep come out null in this stub, where Unity's
        /// serializer allows a depth of 10.
        /// </summary>
        private const int MaxDepth = 7;
        private const int FillMaxDepth = 8;
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        private static int s_FillDepth;
        private static readonly List<Type> s_FillTypes = new List<Type>();

        // ---- Instantiate ----

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) && original is Component)
            {
                source = ((Component)original).m_GameObject;
            }
            if (ReferenceEquals(source, null))
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.s_Suspend++;
            try
            {
                clone = CopyTree(source, null, map);
                clone.m_IsPlaceholder = source.isPlaceholder;
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    Component from = pair.Key as Component;
                    if (from != null && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, from.GetType(), map, 0);
                    }
                }
                Transform st = source.m_Transform;
                Transform ct = clone.m_Transform;
                ct.localPosition = place ? position : st.position;
                ct.localRotation = place ? rotation : st.rotation;
                ct.localScale = st.localScale;
            }
            finally
            {
                Engine.s_Suspend--;
            }
            Engine.RefreshTree(clone);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false, parent);
            map[source] = copy;
            map[source.m_Transform] = copy.m_Transform;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.m_IsPlaceholder = source.m_IsPlaceholder;
            copy.m_PrefabName = source.m_PrefabName;
            copy.m_Transform.localPosition = source.m_Transform.localPosition;
            copy.m_Transform.localRotation = source.m_Transform.localRotation;
            copy.m_Transform.localScale = source.m_Transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component nc = Engine.CreateComponent(c.GetType(), copy);
                copy.m_Components.Add(nc);
                map[c] = nc;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)nc).m_Enabled = b.m_Enabled;
                }
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                if (!child.m_GameObject.m_Destroyed)
                {
                    CopyTree(child.m_GameObject, copy.m_Transform, map);
                }
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                try
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Instantiate: field " + type.Name + "." + f.Name + " not copied: " + e.Message);
                }
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                if (ReferenceEquals(o, null))
                {
                    return null;
                }
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (type == typeof(string))
            {
                return value ?? "";
            }
            if (type.IsValueType)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array source = value as Array;
                int n = source == null ? 0 : source.Length;
                Array copy = Array.CreateInstance(element, n);
                for (int i = 0; i < n; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
                }
                return copy;
            }
            Type listElement = ListElement(type);
            if (listElement != null)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                IList source = value as IList;
                if (source != null)
                {
                    foreach (object item in source)
                    {
                        copy.Add(CopyValue(item, listElement, map, depth + 1));
                    }
                }
                return copy;
            }
            object instance = NewInstance(type);
            if (instance == null)
            {
                return value;
            }
            CopyFields(value ?? instance, instance, type, map, depth + 1);
            return instance;
        }

        private static object NewInstance(Type type)
        {
            try
            {
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    return Activator.CreateInstance(type, true);
                }
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // ---- what Unity serializes ----

        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !EngineMessages.IsEngineBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (!IsSerializable(f.FieldType))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type t)
        {
            bool ok;
            if (s_Serializable.TryGetValue(t, out ok))
            {
                return ok;
            }
            s_Serializable[t] = false;
            ok = IsSerializableCore(t);
            s_Serializable[t] = ok;
            return ok;
        }

        private static bool IsSerializableCore(Type t)
        {
            if (t.IsPointer || t.IsByRef || t.ContainsGenericParameters)
            {
                return false;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            Type listElement = ListElement(t);
            if (listElement != null)
            {
                return IsElement(listElement);
            }
            if (t.IsValueType)
            {
                return true;
            }
            if (t.IsInterface || t.IsAbstract || t.IsGenericType || t == typeof(object))
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsElement(Type e)
        {
            return !e.IsArray && ListElement(e) == null && IsSerializable(e);
        }

        private static Type ListElement(Type t)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        // ---- placeholder art ----

        /// <summary>A blank placeholder child named n under go.</summary>
        internal static GameObject NewPlaceholderChild(GameObject go, string n)
        {
            GameObject child = new GameObject(n, false, go.m_Transform);
            child.m_IsPlaceholder = true;
            child.m_WasActive = go.m_WasActive;
            child.layer = go.layer;
            return child;
        }

        internal static GameObject ChildFor(GameObject go, string n)
        {
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (child.m_GameObject.name == n && !child.m_Destroyed)
                {
                    return child.m_GameObject;
                }
            }
            return NewPlaceholderChild(go, n);
        }

        // Arrays and lists of objects, components or the engine's art assets (textures,
        // materials) hold this many blank parts, as many as the characters of a deck; those of
        // the engine's values (colors, vectors) as many default values; those of other elements
        // are empty.
        private const int PartCount = 3;

        private static bool IsPart(Type et)
        {
            return et == typeof(GameObject) || (typeof(Component).IsAssignableFrom(et) && !et.IsAbstract
                && et != typeof(Component) && et != typeof(Behaviour) && et != typeof(MonoBehaviour))
                || (typeof(Object).IsAssignableFrom(et) && !typeof(Component).IsAssignableFrom(et)
                && et != typeof(Object) && et.Assembly == typeof(Object).Assembly);
        }

        private static int PartCountOf(string key, Type et)
        {
            int count;
            if (GameObject.PlaceholderPartCounts.TryGetValue(key, out count))
            {
                return count;
            }
            return IsPart(et) || (et.IsValueType && !et.IsEnum && et.Assembly == typeof(Object).Assembly) ? PartCount : 0;
        }

        private static object PartFor(GameObject owner, string name, Type et)
        {
            if (et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et))
            {
                return AssetLoader.CreateBlank(et, name);
            }
            GameObject child = ChildFor(owner, name);
            if (et == typeof(GameObject))
            {
                return child;
            }
            return et == typeof(Transform) ? child.m_Transform : child.GetComponent(et);
        }

        // The object a component field's part is made on: a child of the component's object, or
        // of its parent for a part the prefab keeps beside it.
        private static GameObject PartHolder(Component c, FieldInfo f, string key)
        {
            Transform parent = c.m_GameObject.m_Transform.parent;
            if (parent != null && GameObject.PlaceholderSideParts.Contains(key))
            {
                return ChildFor(parent.gameObject, c.m_GameObject.name + "." + f.Name);
            }
            return ChildFor(c.m_GameObject, f.Name);
        }

        // A part its prefab keeps hidden has never been shown.
        private static void Hide(GameObject part, bool hidden)
        {
            if (hidden)
            {
                part.SetActive(false);
                part.m_WasActive = false;
            }
        }

        /// <summary>Fills the null serialized fields of a component added to placeholder art.</summary>
        internal static void FillPlaceholderFields(Component c)
        {
            if (c is Transform)
            {
                return;
            }
            Type type = c.GetType();
            if (s_FillDepth >= FillMaxDepth || s_FillTypes.Contains(type))
            {
                return;
            }
            s_FillDepth++;
            s_FillTypes.Add(type);
            try
            {
                foreach (FieldInfo f in SerializedFields(type))
                {
                    // The host's facts about a field name it as "Script.field".
                    string key = f.DeclaringType.Name + "." + f.Name;
                    if (f.IsDefined(typeof(HideInInspector), true) || GameObject.PlaceholderEmptyFields.Contains(key))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object value = f.GetValue(c);
                    bool hidden = GameObject.PlaceholderHiddenParts.Contains(key);
                    if (ft == typeof(GameObject))
                    {
                        if (!Object.IsAlive(value as Object))
                        {
                            GameObject child = ChildFor(c.m_GameObject, f.Name);
                            Hide(child, hidden);
                            f.SetValue(c, child);
                        }
                    }
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        if (Object.IsAlive(value as Object) || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour)
                            || ft == typeof(MonoBehaviour))
                        {
                            continue;
                        }
                        GameObject child = PartHolder(c, f, key);
                        Hide(child, hidden);
                        Component part = ft == typeof(Transform) ? child.m_Transform : child.GetComponent(ft);
                        if (part != null)
                        {
                            f.SetValue(c, part);
                        }
                    }
                    else if (ft == typeof(AnimationClip))
                    {
                        if (!Object.IsAlive(value as Object))
                        {
                            f.SetValue(c, new AnimationClip(f.Name, 0f));
                        }
                    }
                    else if (value == null && !typeof(Object).IsAssignableFrom(ft))
                    {
                        if (ft == typeof(string))
                        {
                            f.SetValue(c, "");
                        }
                        else if (ft.IsArray)
                        {
                            Type et = ft.GetElementType();
                            Array array = Array.CreateInstance(et, PartCountOf(key, et));
                            for (int i = 0; IsPart(et) && i < array.Length; i++)
                            {
                                array.SetValue(PartFor(c.m_GameObject, f.Name + i, et), i);
                            }
                            f.SetValue(c, array);
                        }
                        else if (ListElement(ft) != null)
                        {
                            System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(ft);
                            Type et = ListElement(ft);
                            int count = PartCountOf(key, et);
                            for (int i = 0; i < count; i++)
                            {
                                list.Add(IsPart(et) ? PartFor(c.m_GameObject, f.Name + i, et) : Activator.CreateInstance(et));
                            }
                            f.SetValue(c, list);
                        }
                        else if (!ft.IsValueType)
                        {
                            object instance = NewInstance(ft);
                            if (instance != null)
                            {
                                f.SetValue(c, instance);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_FillDepth--;
                s_FillTypes.RemoveAt(s_FillTypes.Count - 1);
            }
        }
    }
}
