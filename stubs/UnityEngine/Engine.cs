// Stand-in for the Unity engine's player loop: the frame driver that the host (player/ and the
// tests) calls. Step runs Start, Update, coroutines and invokes, then end-of-frame destroys and
// scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, MethodInfo method, double at, float rate)> invokes = new List<(MonoBehaviour, MethodInfo, double, float)>();
        static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static string sceneToLoad;
        internal static double time;
        internal static int frame;
        static Exception failure;

        /// <summary>Set by Application.Quit; the host stops when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        /// <summary>Destroys everything, kept roots too, and sets the clock back to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); keysDown.Clear();
            sceneToLoad = null; time = 0; frame = 0; Time.deltaTime = 0; QuitRequested = false;
        }

        /// <summary>Marks a finished object as a prefab: an asset outside the scene that only Instantiate copies.</summary>
        public static GameObject Prefab(GameObject go)
        {
            roots.Remove(go);
            go.isAsset = true;
            go.active = true;
            return go;
        }

        /// <summary>Presses a key: Input.GetKeyDown sees it during the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static void Step(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour mb in Live())
                if (!mb.started) { mb.started = true; Call(mb, "Start"); }
            // Only Start and Update run each frame. LateUpdate, FixedUpdate and OnGUI are never
            // called in this stub, unlike Unity.
            foreach (MonoBehaviour mb in Live())
                if (mb.started) Call(mb, "Update");
            foreach (Coroutine co in coroutines.ToList())
                if (coroutines.Contains(co) && co.resumeFrame <= frame && co.resumeAt <= time) Advance(co);
            foreach (var inv in invokes.ToList())
            {
                if (inv.at > time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.owner.destroyed) continue;
                invokes.Add((inv.owner, inv.method, inv.at + Math.Max(inv.rate, deltaTime), inv.rate));
                try { inv.method.Invoke(inv.owner, null); }
                catch (TargetInvocationException e) { Fail(e.InnerException); }
            }
            keysDown.Clear();
            EndOfFrame();
            Exception error = failure;
            failure = null;
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>As in the engine, a failing script is logged and the frame goes on; Step then rethrows it.</summary>
        static void Fail(Exception e)
        {
            Debug.LogError(e);
            failure = failure ?? e;
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            behaviours.RemoveAll(mb => mb.destroyed);
            return behaviours.Where(mb => mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy).ToList();
        }

        internal static void EndOfFrame()
        {
            FlushDestroys();
            if (sceneToLoad == null) return;
            string scene = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject go in roots.Where(r => !r.kept).ToList()) DestroyNow(go);
            SceneManager.Build(scene);
            FlushDestroys();
        }

        static void FlushDestroys()
        {
            foreach (Object obj in toDestroy.ToList()) DestroyNow(obj);
            toDestroy.Clear();
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            // Destroying never calls OnDisable or OnDestroy here, whereas Unity calls them on the
            // destroyed scripts.
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
            foreach (Component comp in go.components) comp.destroyed = true;
            go.destroyed = true;
            coroutines.RemoveAll(co => co.owner.destroyed);
            invokes.RemoveAll(inv => inv.owner.destroyed);
        }

        /// <summary>Wakes every component of an active object and its active children that has not woken yet.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken || mb.destroyed) continue;
                mb.awoken = true;
                // Only Awake runs on activation. OnEnable is never called, unlike Unity, which
                // calls it right after Awake and on every later activation.
                Call(mb, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        static void Call(MonoBehaviour mb, string method)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(mb, null); }
                catch (TargetInvocationException e) { Fail(e.InnerException); }
                return;
            }
        }

        /// <summary>Runs a coroutine to its next yield and notes when it may go on.</summary>
        internal static void Advance(Coroutine co)
        {
            bool goesOn = false;
            try { goesOn = !co.owner.destroyed && co.owner.gameObject.activeInHierarchy && co.routine.MoveNext(); }
            catch (Exception e) { Fail(e); }
            if (!goesOn)
            {
                coroutines.Remove(co);
                return;
            }
            co.resumeFrame = frame + 1;
            // Any yielded value other than WaitForSeconds, including a yielded Coroutine or
            // WaitForEndOfFrame, resumes on the next frame. Unity waits for a yielded coroutine to
            // finish and resumes WaitForEndOfFrame at the end of the same frame.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? time + w.seconds - 1e-6 : 0;
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate)
        {
            MethodInfo m = null;
            for (Type t = owner.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            invokes.Add((owner, m, time + delay, rate));
        }

        /// <summary>What the engine's loader gives fields that the scene left empty.</summary>
        internal static void SetSerializedDefaults(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t.IsSerializable && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        /// <summary>The game's public and [SerializeField] fields; the engine's own components keep all their state.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engineType = t.Assembly == typeof(Engine).Assembly;
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    yield return f;
                }
        }

        /// <summary>Object.Instantiate: copies the object and its children with their components'
        /// serialized fields; references inside the copy point at the copies.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
            copy.active = source.active;
            if (parent != null) copy.transform.SetParent(parent);
            Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { active = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
            to.position = from.position; to.localScale = from.localScale; to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta; to.pivot = from.pivot; to.anchorMin = from.anchorMin; to.anchorMax = from.anchorMax;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform);
                childCopy.active = child.gameObject.active;
            }
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
                // Instances of plain [Serializable] classes land here and are shared by the
                // original and the copy, while Unity's Instantiate gives the copy its own
                // instances.
                default: return value;
            }
        }
    }
}
