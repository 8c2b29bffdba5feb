// Stand-in for the engine's player loop and input (the host's part of Unity): object lifecycle,
// copying, destruction, coroutines and pointer and key input, driven by the start or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Drives frames by hand: each Step advances Time by a fixed sixtieth of a second, calls Start,
    /// Update, coroutines and LateUpdate, and then runs the queued destructions. Click, Drag, Slide
    /// and PressKey feed input between steps.
    /// </summary>
    public static class EngineHost
    {
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

        /// <summary>
        /// Time.time grows by this fixed step each frame in this stub, whatever the real time
        /// taken, while in Unity frame time follows the clock.
        /// </summary>
        public const float frameTime = 1 / 60f;

        internal static void Register(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
        }

        /// <summary>A registered prefab is an asset: Resources.Load finds it, the scene does not.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.assetRoot = true;
            prefabs[path] = prefab;
        }

        internal static GameObject FindPrefab(string path) => prefabs.TryGetValue(path, out var p) ? p : null;

        // ---- engine callbacks, found by name as the engine does, private ones too

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (name.StartsWith("OnTrigger") ? 1 : 0));
            return methods[(type, name)] = m;
        }

        /// <summary>An exception in a callback is logged and the frame goes on.</summary>
        internal static void Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Calls Awake, OnEnable and OnDisable as the objects' active and enabled states change.</summary>
        internal static void Refresh(GameObject root)
        {
            if (!Application.isPlaying || root == null) return;
            foreach (var b in root.GetComponentsInChildren<Behaviour>(true))
            {
                if (!b) continue;
                bool active = b.gameObject.inScene && b.gameObject.activeInHierarchy;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                bool enable = active && b.enabled && !destroyQueue.Contains(b) && !destroyQueue.Contains(b.gameObject);
                if (enable != b.enabledCalled)
                {
                    b.enabledCalled = enable;
                    Call(b, enable ? "OnEnable" : "OnDisable");
                }
            }
        }

        public static void Play()
        {
            Application.isPlaying = true;
            foreach (var go in GameObject.allGameObjects.Where(g => g && g.transform.parent == null).ToList()) Refresh(go);
        }

        // ---- copying: what the engine serializes is copied, the rest starts as constructed

        internal static GameObject Clone(GameObject original, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = original.transform.position;
            copy.transform.localScale = original.transform.lossyScale;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, 0);
            Refresh(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name);
            go.SetActiveQuietly(original.activeSelf);
            map[original] = go;
            var ot = (RectTransform)original.transform;
            var t = (RectTransform)go.transform;
            t.localPosition = ot.localPosition;
            t.localScale = ot.localScale;
            t.localRotation = ot.localRotation;
            t.sizeDelta = ot.sizeDelta;
            map[ot] = t;
            foreach (var c in original.components.Skip(1).Where(c => c).ToList())
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = go;
                go.components.Add(cc);
                Register(cc);
                map[c] = cc;
            }
            foreach (var child in original.transform.children.ToList())
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform._parent = t;
                t.children.Add(cg.transform);
            }
            return go;
        }

        internal static bool IsSerializedField(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
               && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializedType(f.FieldType);

        internal static bool IsSerializedType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        static bool IsElementType(Type t)
            => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
               || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
                   && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(IsSerializedField);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                // UnityEvent fields are left as the new component constructed them, so a copy has
                // no persistent listeners, unlike Unity's Instantiate, which copies them.
                if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 10) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is string || type.IsPrimitive || type.IsEnum || type.IsValueType) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map, depth + 1), i);
                return r;
            }
            if (v is IList list)
            {
                var r = (IList)Activator.CreateInstance(type);
                var et = type.GetGenericArguments()[0];
                foreach (var e in list) r.Add(CopyValue(e, et, map, depth + 1));
                return r;
            }
            var copy = CreateObject(v.GetType());
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        /// <summary>An object without a parameterless constructor is created uninitialized.</summary>
        internal static object CreateObject(Type t)
            => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        // ---- destruction

        internal static void QueueDestroy(Object o)
        {
            if (!Application.isPlaying)
            {
                DestroyNow(o);
                return;
            }
            if (!o || destroyQueue.Contains(o)) return;
            destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.Skip(1).ToList()) DestroyNow(c);
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                go.transform.destroyed = true;
                GameObject.allGameObjects.Remove(go);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it with an error.
                if (c is Transform) return;
                if (c is Behaviour b)
                {
                    if (b.enabledCalled)
                    {
                        b.enabledCalled = false;
                        Call(b, "OnDisable");
                    }
                    if (b.awoken) Call(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
            Object.all.Remove(o);
        }

        // ---- the loop

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            StepCoroutine(co);
            return co;
        }

        static void StepCoroutine(Coroutine co)
        {
            bool more = false;
            Safe(() => more = co.routine.MoveNext());
            if (more) co.waitingOn = co.routine.Current;
            else coroutines.Remove(co);
        }

        /// <summary>
        /// Only an unfinished AsyncOperation holds a coroutine back in this stub; any other yielded
        /// value, such as WaitForSeconds, resumes it on the next frame, where Unity would wait.
        /// </summary>
        static bool Waiting(Coroutine co) => co.waitingOn is AsyncOperation op && !op.isDone;

        static List<Behaviour> Running() => behaviours.Where(b => b && b.enabledCalled).ToList();

        /// <summary>One frame: Start where due, Update, coroutines, LateUpdate, then the frame's destructions.</summary>
        public static void Step()
        {
            // A web request in flight is real network time, so frames then keep pace with the clock.
            if (coroutines.Any(Waiting)) System.Threading.Thread.Sleep((int)(frameTime * 1000));
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
            Time.frameCount++;
            Time.time += frameTime;

            for (var due = Running().Where(b => !b.started).ToList(); due.Count > 0; due = Running().Where(b => !b.started).ToList())
                foreach (var b in due)
                    if (b && b.enabledCalled && !b.started)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
            foreach (var b in Running())
                if (b && b.enabledCalled && b.started) Call(b, "Update");
            // A coroutine whose owner is inactive or disabled is only paused here and resumes once
            // the owner is active again; Unity stops every coroutine of an object that is
            // deactivated.
            foreach (var co in coroutines.ToList())
                if (co.owner && co.owner.isActiveAndEnabled && !Waiting(co)) StepCoroutine(co);
            foreach (var b in Running())
                if (b && b.enabledCalled && b.started) Call(b, "LateUpdate");

            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            coroutines.RemoveAll(co => !co.owner);
        }

        /// <summary>On quitting, every scene object is destroyed, as the engine does.</summary>
        public static void Shutdown()
        {
            foreach (var go in GameObject.allGameObjects.Where(g => g && g.inScene && g.transform.parent == null).ToList()) DestroyNow(go);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / frameTime) && !Application.quitRequested; i++) Step();
        }

        // ---- input, as the event system delivers it

        /// <summary>Inactive objects and objects under a CanvasGroup that blocks no raycasts get no pointer events.</summary>
        public static bool CanReceivePointer(GameObject go)
        {
            if (!go || !go.activeInHierarchy || !go.inScene) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var cg = t.GetComponent<CanvasGroup>();
                if (cg && cg.enabled && !cg.blocksRaycasts) return false;
            }
            return true;
        }

        /// <summary>The handlers on the object, or on its nearest parent that has any.</summary>
        static List<T> Handlers<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (hs.Count > 0) return hs;
            }
            return new List<T>();
        }

        public static bool Click(GameObject go)
        {
            // No raycast is made in this stub: an object covered by another still receives the
            // click, whereas Unity's event system delivers it only to the topmost hit.
            if (!CanReceivePointer(go)) return false;
            var hs = Handlers<IPointerClickHandler>(go);
            foreach (var h in hs) Safe(() => h.OnPointerClick(new PointerEventData { position = go.transform.position }));
            return hs.Count > 0;
        }

        /// <summary>
        /// Picks the item up, moves it onto the target (null: nowhere), lets the target's trigger
        /// see the item's collider while that is enabled, and lets go; a frame passes between steps.
        /// </summary>
        public static bool Drag(GameObject item, GameObject target)
        {
            if (!CanReceivePointer(item)) return false;
            var begin = Handlers<IBeginDragHandler>(item);
            if (begin.Count == 0) return false;
            var ped = new PointerEventData { position = item.transform.position };
            foreach (var h in begin) Safe(() => h.OnBeginDrag(ped));
            Step();
            // The whole move arrives as one OnDrag delta, and the event's position stays at the
            // start, whereas Unity sends many drag events with the pointer position updated.
            ped.delta = target ? (Vector2)(target.transform.position - item.transform.position) : Vector2.zero;
            foreach (var h in Handlers<IDragHandler>(item)) Safe(() => h.OnDrag(ped));
            Step();
            var coll = item.GetComponent<Collider2D>();
            if (target && target.activeInHierarchy && coll && coll.enabled)
                foreach (var c in target.components.OfType<MonoBehaviour>().ToList()) Call(c, "OnTriggerEnter2D", coll);
            Step();
            foreach (var h in Handlers<IEndDragHandler>(item)) Safe(() => h.OnEndDrag(ped));
            return true;
        }

        /// <summary>Presses the slider, moves it to the value and lets go.</summary>
        public static bool Slide(GameObject go, float value)
        {
            if (!CanReceivePointer(go)) return false;
            var slider = go.GetComponentInChildren<UI.Slider>() ?? go.GetComponentInParent<UI.Slider>();
            if (!slider) return false;
            foreach (var h in Handlers<IPointerDownHandler>(slider.gameObject)) Safe(() => h.OnPointerDown(new PointerEventData()));
            Step();
            if (slider.interactable) slider.value = value;
            Step();
            foreach (var h in Handlers<IPointerUpHandler>(slider.gameObject)) Safe(() => h.OnPointerUp(new PointerEventData()));
            return true;
        }

        /// <summary>The key reads as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysPressed.Add(key);
    }
}
