// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// ScriptableObject, and the attributes and exceptions the scripts use.
//
// Unity's null rule: a destroyed Object compares equal to null (==, != and the bool conversion).
// Destroy takes effect at the end of the frame (Engine.Step), DestroyImmediate at once.
//
// Templates: a prefab (loaded or placeholder) is a GameObject tree outside every scene
// (GameObject.Placeholder / GameObject.Template). Its scripts never run; Instantiate makes live
// copies in the active scene.
//
// Placeholder art: GameObject.Placeholder(name) makes a template that
// stands for a prefab whose content is unknown. An object counts as placeholder when it or one of
// its parents was made as one; clones of a placeholder are placeholders too. On a placeholder:
//   - GetComponent<T>, GetComponent(Type) and GetComponentInChildren<T> of a concrete component
//     it lacks add that component to it (an abstract type or an interface gives null); of the
//     game's own scripts, the one named like the object (like the prefab it was made from, when
//     the game renamed it) is added where it fits the asked type,
//     and an object that holds a game script already is given no other (GetComponentInChildren
//     then finds it on a blank child named after the script); a component added so stands for
//     one the prefab held, which woke when the object was first active: on an object that has
//     been active (or a part made under one), it gets Awake at once, even if the game has
//     hidden the object since;
//   - Transform.Find/FindChild of a missing child adds a blank placeholder child of that name;
//   - a component added to it gets its null serialized fields (public or [SerializeField], but
//     not [HideInInspector] nor those the host names empty, which scripts set themselves) filled
//     the way a prefab file would:
//       GameObject / Component field -> a blank placeholder child named after the field (an
//         existing child of that name is reused; a Component part the host names as kept beside
//         the object is a child of the object's parent, named "object.field"), holding that
//         component; the added components
//         fill their own fields in turn, three levels deep at most, and a component whose type is
//         already being filled further up is added but not filled (no endless recursion);
//       array or List<T> field -> the one rule for arrays and lists: of GameObjects or concrete
//         components, THREE blank parts (children named after the field and the index, 0 to 2:
//         as many as the characters of a deck, which most fixed indexes and the loops that pair
//         an array with the deck expect); of the engine's art assets (Texture, Material...),
//         three blank assets; of the engine's values (Color, Vector3...), three default values
//         (the players' colors of a match); of anything else, EMPTY (length 0);
//       AnimationClip field -> a blank clip named after the field (length 0, as a missing clip);
//       string -> "", [Serializable] class -> a new instance.
//     Exception: a component added with AddComponent to a template (outside every scene) is what
//     the asset file describes, so it is left as the file writes it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xDead = !IsAlive(x);
            bool yDead = !IsAlive(y);
            if (xDead || yDead)
            {
                return xDead && yDead;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return !IsAlive(this);
            }
            Object o = other as Object;
            if (ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return GetName() + " (" + GetType().FullName + ")";
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_Destroyed = false;
            copy.m_DestroyQueued = false;
            return copy;
        }

        // ---- destroying ----

        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null))
            {
                Component c = target as Component;
                go = ReferenceEquals(c, null) ? null : c.m_GameObject;
            }
            if (!IsAlive(go))
            {
                return;
            }
            Engine.KeepOnLoad(go.RootObject());
        }

        // ---- finding ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Engine.LiveComponents(type, false))
            {
                return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType(typeof(T)) as T;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Component>(Engine.LiveComponents(type, false)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Component c in Engine.LiveComponents(typeof(T), false))
            {
                list.Add(c as T);
            }
            return list.ToArray();
        }

        // ---- copying ----

        public static Object Instantiate(Object original)
        {
            return CoreCloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return CoreCloner.Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)CoreCloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;            // root of a template: in no scene, scripts do not run
        internal bool m_IsPlaceholder;      // made as placeholder art (children inherit it)
        internal string m_PrefabName;       // placeholder made for this prefab (clones keep it)
        internal bool m_WasActive;          // has been active in a scene (placeholder parts made under it inherit it)
        internal bool m_KeepOnLoad;         // DontDestroyOnLoad (roots only)
        internal bool m_Dying;              // being destroyed: OnDisable/OnDestroy under way
        internal string m_Scene;            // scene of a root object
        private int m_Layer;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            base.SetName(name);
            CreateTransform();
            Engine.AddRoot(this);
        }

        // A template root (not in any scene) or, with a parent, a child made by the engine.
        internal GameObject(string name, bool asset, Transform parent)
        {
            base.SetName(name);
            CreateTransform();
            if (parent != null)
            {
                m_Transform.m_Parent = parent;
                parent.m_Children.Add(m_Transform);
            }
            else if (asset)
            {
                m_IsAsset = true;
            }
            else
            {
                Engine.AddRoot(this);
            }
        }

        private void CreateTransform()
        {
            m_Transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
            m_Components.Add(m_Transform);
        }

        /// <summary>
        /// What the host knows of its prefabs where the scripts rely on it, by "Script.field":
        /// the part counts of some arrays (others follow the rule at the top of this file), and
        /// the parts the prefab keeps hidden until the game shows them (others start active).
        /// </summary>
        public static readonly Dictionary<string, int> PlaceholderPartCounts = new Dictionary<string, int>();
        public static readonly HashSet<string> PlaceholderHiddenParts = new HashSet<string>();

        /// <summary>
        /// The fields, by "Script.field", that the prefab leaves empty because the script sets
        /// them itself at run time (as [HideInInspector] says of others): they get no part.
        /// </summary>
        public static readonly HashSet<string> PlaceholderEmptyFields = new HashSet<string>();

        /// <summary>
        /// The parts, by "Script.field", that the prefab keeps beside the script's object, not
        /// inside it: they are made under the object's parent, named "object.field".
        /// </summary>
        public static readonly HashSet<string> PlaceholderSideParts = new HashSet<string>();

        /// <summary>
        /// The layer of the prefabs that hold a given script (by the script's name), where the
        /// game's raycasts look for them on it; other placeholder art is on the default layer.
        /// </summary>
        public static readonly Dictionary<string, int> PlaceholderLayers = new Dictionary<string, int>();

        /// <summary>
        /// Engine stand-in: a blank placeholder template named after a missing prefab (see the
        /// top of this file). It is in no scene; Instantiate makes live copies of it.
        /// </summary>
        public static GameObject Placeholder(string name)
        {
            GameObject go = new GameObject(name, true, null);
            go.m_IsPlaceholder = true;
            go.m_PrefabName = name;
            return go;
        }

        /// <summary>Engine stand-in: an empty template (prefab) root that is in no scene.</summary>
        public static GameObject Template(string name)
        {
            return new GameObject(name, true, null);
        }

        /// <summary>Engine stand-in: true on placeholder art (made as one, or under one).</summary>
        public bool isPlaceholder
        {
            get
            {
                for (GameObject g = this; g != null; g = g.ParentObject())
                {
                    if (g.m_IsPlaceholder)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                GameObject g = this;
                while (true)
                {
                    if (!g.m_ActiveSelf)
                    {
                        return false;
                    }
                    GameObject p = g.ParentObject();
                    if (p == null)
                    {
                        return !g.m_IsAsset;
                    }
                    g = p;
                }
            }
        }

        // Active in its own tree, template or not (what the GetComponent*InChildren searches use).
        internal bool ActiveInTree()
        {
            for (GameObject g = this; g != null; g = g.ParentObject())
            {
                if (!g.m_ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }

        internal bool InScene()
        {
            return !RootObject().m_IsAsset;
        }

        internal GameObject ParentObject()
        {
            Transform p = m_Transform.m_Parent;
            return p == null ? null : p.m_GameObject;
        }

        internal GameObject RootObject()
        {
            GameObject g = this;
            while (g.m_Transform.m_Parent != null)
            {
                g = g.m_Transform.m_Parent.m_GameObject;
            }
            return g;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            Engine.RefreshTree(this);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                bool fromRoot = name[0] == '/';
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Engine.RootsSnapshot())
                {
                    GameObject found = FindPath(root, parts, fromRoot);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            foreach (GameObject root in Engine.RootsSnapshot())
            {
                GameObject found = FindActiveByName(root, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindActiveByName(GameObject go, string name)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf)
            {
                return null;
            }
            if (go.GetName() == name)
            {
                return go;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject found = FindActiveByName(child.m_GameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindPath(GameObject go, string[] parts, bool fromRoot)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf)
            {
                return null;
            }
            if (go.GetName() == parts[0])
            {
                GameObject g = go;
                for (int i = 1; i < parts.Length && g != null; i++)
                {
                    GameObject next = null;
                    foreach (Transform child in g.m_Transform.m_Children)
                    {
                        if (child.m_GameObject.GetName() == parts[i] && child.m_GameObject.m_ActiveSelf)
                        {
                            next = child.m_GameObject;
                            break;
                        }
                    }
                    g = next;
                }
                if (g != null)
                {
                    return g;
                }
            }
            if (fromRoot)
            {
                return null;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject found = FindPath(child.m_GameObject, parts, false);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentCore(componentType, InScene() && isPlaceholder);
        }

        internal Component AddComponentCore(Type componentType, bool fill)
        {
            if (m_Destroyed)
            {
                Debug.LogError("AddComponent on the destroyed object " + GetName());
                return null;
            }
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract
                || componentType.IsInterface || componentType.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component that can be added");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                Debug.LogError("AddComponent: " + GetName() + " already has a Transform");
                return m_Transform;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && FindComponent(needed) == null)
                    {
                        AddComponentCore(needed, fill);
                    }
                }
            }
            Component c = Engine.CreateComponent(componentType, this);
            m_Components.Add(c);
            if (fill)
            {
                CoreCloner.FillPlaceholderFields(c);
            }
            Engine.RefreshState(c);
            return c;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // On placeholder art, a missing concrete component is added (see the top of this file).
        internal Component AddMissing(Type type)
        {
            if (m_Destroyed || !isPlaceholder || type.IsInterface || type.ContainsGenericParameters
                || !typeof(Component).IsAssignableFrom(type) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour))
            {
                return null;
            }
            if (IsGameScript(type))
            {
                // A placeholder stands for a prefab named after its script: asked for a base of
                // that script, it gets the script itself. One that holds a game script already is
                // given no other (asking it is a question about what it is).
                string own = (m_PrefabName ?? GetName()).Replace("(Clone)", "").Trim();
                foreach (Type t in type.Assembly.GetTypes())
                {
                    if (t.Name == own && type.IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        return AddPrefabPart(t);
                    }
                }
                if (m_Components.Exists(c => IsGameScript(c.GetType()) && !c.m_Destroyed))
                {
                    return null;
                }
            }
            if (type.IsAbstract)
            {
                return null;
            }
            return AddPrefabPart(type);
        }

        // Added on asking, it stands for a component the prefab held from the start: it has woken.
        private Component AddPrefabPart(Type type)
        {
            Component c = AddComponentCore(type, true);
            int layer;
            if (c != null && PlaceholderLayers.TryGetValue(type.Name, out layer))
            {
                m_Layer = layer;
            }
            if (c != null)
            {
                Engine.WakeAsPrefabPart(c);
            }
            return c;
        }

        // The game's own scripts, as against the engine's and the plug-ins' components.
        private static bool IsGameScript(Type type)
        {
            string assembly = type.Assembly.GetName().Name;
            return assembly != "UnityEngine" && assembly != "Plugins";
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return FindComponent(type) ?? AddMissing(type);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component found = FindInChildren(this, typeof(T), includeInactive);
            if (found == null)
            {
                found = AddMissing(typeof(T));
            }
            if (found == null && isPlaceholder && IsGameScript(typeof(T)))
            {
                // This object holds a script of its own: the one asked for is on a part of it.
                found = CoreCloner.ChildFor(this, typeof(T).Name).AddMissing(typeof(T));
            }
            return (T)(object)found;
        }

        private static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.ActiveInTree())
            {
                return null;
            }
            Component c = go.FindComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                c = FindInChildren(child.m_GameObject, type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (go.m_Destroyed || (!includeInactive && !go.ActiveInTree()))
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectInChildren(child.m_GameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (GameObject g = this; g != null; g = g.ParentObject())
            {
                Component c = g.FindComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed && EngineMessages.SendByName(c, methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        [ThreadStatic]
        internal static GameObject s_NextOwner;

        internal GameObject m_GameObject;
        internal bool m_Awoken;       // Awake has been called
        internal bool m_Live;         // OnEnable has been called and OnDisable not since
        internal bool m_Started;      // Start has been called
        internal bool m_StartQueued;
        internal bool m_Dying;

        public Component()
        {
            m_GameObject = s_NextOwner;
            s_NextOwner = null;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject == null ? null : m_GameObject.m_Transform; }
        }

        internal override string GetName()
        {
            return m_GameObject == null ? base.GetName() : m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            if (m_GameObject == null)
            {
                base.SetName(value);
            }
            else
            {
                m_GameObject.name = value;
            }
        }

        internal virtual bool IsEnabledForLife()
        {
            return true;
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            m_GameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.RefreshState(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Live; }
        }

        internal override bool IsEnabledForLife()
        {
            return m_Enabled;
        }
    }

    // ---- attributes ----

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        internal readonly Type m_Type1;
        internal readonly Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    // ---- exceptions ----

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException()
        {
        }

        public UnassignedReferenceException(string message)
            : base(message)
        {
        }
    }
}
