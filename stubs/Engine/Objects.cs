// Stand-in for the game engine's object model (Unity's UnityEngine namespace): objects, game
// objects, components and the transform hierarchy, with only the members the project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Every live object, in creation order.</summary>
        internal static readonly List<Object> all = new List<Object>();

        string _name = "";
        internal bool destroyed;

        public Object() { all.Add(this); }

        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object o) => o is not null && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return EngineHost.Clone(go, out _);
            // Anything else, such as a ScriptableObject, fails this cast here, while Unity's
            // Instantiate copies any Object.
            var c = (Component)original;
            EngineHost.Clone(c.gameObject, out var map);
            return map[c];
        }

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object o) => EngineHost.QueueDestroy(o);

        public static void DestroyImmediate(Object o) => EngineHost.DestroyNow(o);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
            => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        /// <summary>Scene objects only, in creation order; active ones only unless asked.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var r = new List<T>();
            foreach (var go in GameObject.allGameObjects.ToList())
            {
                // Only components are gathered, so GameObject or a ScriptableObject type as T
                // gives an empty array here, unlike Unity.
                if (!go || !go.inScene || !(includeInactive || go.activeInHierarchy)) continue;
                foreach (var c in go.components)
                    if (c is T t && c) r.Add(t);
            }
            return r.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Only the constructor runs here; Unity's CreateInstance also calls the new instance's
        /// Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> allGameObjects = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        /// <summary>Set on the root of a registered prefab: an asset, not a scene object.</summary>
        internal bool assetRoot;

        public GameObject(string name)
        {
            this.name = name;
            // A plain new object gets a RectTransform here, where in Unity it gets a Transform.
            components.Add(new RectTransform { gameObject = this });
            allGameObjects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => !transform.root.gameObject.assetRoot;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            EngineHost.Refresh(this);
        }

        internal void SetActiveQuietly(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Every object already has a RectTransform as its transform.</summary>
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return transform;
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            components.Add(c);
            EngineHost.Register(c);
            EngineHost.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object));

        public T[] GetComponents<T>() => components.OfType<T>().Where(c => (c as Object)).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>Depth first, this object first, skipping inactive objects unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> r)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            r.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, r);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>The first active scene object of that name.</summary>
        public static GameObject Find(string name)
            => allGameObjects.FirstOrDefault(g => g && g.inScene && g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, enabledCalled, started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.Refresh(gameObject);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal object waitingOn;
    }

    /// <summary>Position and scale follow the parents; rotation is only stored.</summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value); }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int i) => children[i];

        /// <summary>A direct child by name.</summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale);
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>
        /// World angles equal the local ones here, with no parent rotation added, unlike Unity's
        /// eulerAngles.
        /// </summary>
        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }

        static Vector3 Divide(Vector3 a, Vector3 b)
            => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

        /// <summary>Keeps world position and scale unless told otherwise; the child goes last.</summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            for (var t = p; t != null; t = t._parent)
                if (t == this) return;
            var pos = position;
            var scale = lossyScale;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            EngineHost.Refresh(gameObject);
        }

        List<Transform> siblings => _parent != null ? _parent.children : null;

        /// <summary>
        /// A root object reports 0 here and SetSiblingIndex ignores it, while Unity orders root
        /// objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => siblings?.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int i)
        {
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(i, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    /// <summary>rect is centred on the object and sized by sizeDelta.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        public Rect rect => new Rect(-sizeDelta / 2, sizeDelta);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }
}
