// Host side of the engine stand-in, not a Unity API: the host builds the objects a scene would hold,
// marks prefabs, then calls Start and steps frames as Unity's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> destroys = new List<Object>();
        internal static bool started;
        static float fixedTime;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Set by Application.Quit: the host's loop ends.
        public static bool quitting;

        // Keeps obj and its children out of the scene: never started, only copied by Instantiate.
        public static void Prefab(GameObject obj) { obj.prefab = true; }

        // Awake on every component of an active object, in creation order, then Start.
        public static void Start() {
            started = true;
            foreach (Component c in components.ToArray()) {
                if (c.gameObject.activeInHierarchy) { Awake(c); }
            }
            StartPending();
            DestroyPending();
        }

        // One frame: FixedUpdate in fixed steps, Update, coroutines and Invokes, LateUpdate, the audio mix, then the destroys.
        public static void Frame() {
            StartPending();
            Time.time += Time.deltaTime;
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f) {
                fixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            foreach (Coroutine c in routines.ToArray()) {
                // Coroutines of an inactive object are only skipped and resume when it is active
                // again; Unity stops a coroutine for good once its GameObject is deactivated.
                if (!c.stopped && c.owner != null && c.owner.gameObject.activeInHierarchy && Time.time >= c.resumeAt) { Step(c); }
            }
            routines.RemoveAll(c => c.stopped || c.owner == null);
            Broadcast("LateUpdate");
            AudioSource.Mix();
            DestroyPending();
        }

        public static void Wait(float seconds) {
            for (float t = 0; t < seconds - 1e-4f && !quitting; t += Time.deltaTime) { Frame(); }
        }

        // Ends the run: every object is destroyed at once and the engine's state starts anew.
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) { Kill(go); }
            objects.Clear(); components.Clear(); routines.Clear(); destroys.Clear();
            started = quitting = false;
            Time.time = fixedTime = 0;
            Input.held.Clear();
        }

        internal static void Awake(Component c) {
            if (c.awoken) { return; }
            c.awoken = true;
            Call(c, "Awake", null);
        }

        internal static void AwakeAll(GameObject go) {
            foreach (Component c in go.components.ToArray()) { Awake(c); }
            foreach (Transform t in go.transform.children.ToArray()) {
                if (t.gameObject.activeSelf) { AwakeAll(t.gameObject); }
            }
        }

        static void StartPending() {
            foreach (Component c in components.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
        }

        /// <summary>
        /// Only FixedUpdate, Update and LateUpdate are broadcast, and OnEnable and OnDisable are
        /// never called here, whereas Unity calls OnEnable after Awake and OnDisable on
        /// deactivation.
        /// </summary>
        static void Broadcast(string message) {
            foreach (Component c in components.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { Call(b, message, null); }
            }
        }

        internal static IEnumerable<Behaviour> Live() {
            return components.OfType<Behaviour>().Where(b => b.enabled && !b.destroyed && b.awoken && b.gameObject.activeInHierarchy).ToArray();
        }

        // The method of that name declared on the most derived type, of any access.
        internal static MethodInfo Method(Type type, string name) {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m)) {
                for (Type t = type; t != null && m == null; t = t.BaseType) {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static bool Call(Component c, string name, object value) {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) { return false; }
            Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        // A script's exception ends only that call: it is logged and the caller goes on.
        internal static void Invoke(Component c, MethodInfo m, object[] args) {
            try {
                m.Invoke(c, args);
            } catch (TargetInvocationException e) {
                LogException(e.InnerException);
            }
        }

        // As the console shows it: the exception's type, message and where it was thrown.
        internal static void LogException(Exception e) { Console.Error.WriteLine(e); }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string methodName) {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            routines.Add(c);
            Step(c);
            return c;
        }

        // A coroutine that throws stops.
        static void Step(Coroutine c) {
            try {
                if (!c.routine.MoveNext()) { c.stopped = true; return; }
            } catch (Exception e) {
                LogException(e);
                c.stopped = true;
                return;
            }
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            // Any yield other than WaitForSeconds, a nested coroutine included, waits one frame:
            // at Time.time 1.00 it sets resumeAt to 1.01, and the next frame reaches 1.02. Unity
            // instead waits for the nested routine or for the next fixed step.
            c.resumeAt = wait != null ? Time.time + wait.seconds : Time.time + Time.deltaTime / 2;
        }

        static void DestroyPending() {
            while (destroys.Count > 0) {
                Object[] pending = destroys.ToArray();
                destroys.Clear();
                foreach (Object o in pending) {
                    // Only GameObjects are torn down. A Component passed to Destroy is dropped
                    // from the list and stays attached, unlike Unity, which removes it.
                    GameObject go = o as GameObject;
                    if (go != null) {
                        if (go.transform.parent != null) { go.transform.parent = null; }
                        Kill(go);
                    }
                }
                objects.RemoveAll(go => go.destroyed);
                components.RemoveAll(c => c.destroyed);
            }
        }

        static void Kill(GameObject go) {
            foreach (Transform t in go.transform.children.ToArray()) { Kill(t.gameObject); }
            foreach (Component c in go.components) {
                if (c.awoken) { Call(c, "OnDestroy", null); }
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        // Instantiate: a new object tree with a new instance of each component, the fields Unity keeps
        // copied and references into the original's tree pointed at their counterparts.
        internal static GameObject Copy(GameObject original) {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component[]> pairs = new List<Component[]>();
            bool wasStarted = started;
            started = false;
            GameObject copy = CopyTree(original, null, map, pairs);
            copy.name = original.name + "(Clone)";
            foreach (Component[] pair in pairs) {
                foreach (FieldInfo f in Fields(pair[0].GetType())) {
                    object value = f.GetValue(pair[0]);
                    if (Kept(f.FieldType)) { f.SetValue(pair[1], Remap(value, map)); }
                }
            }
            started = wasStarted;
            if (started && copy.activeInHierarchy) { AwakeAll(copy); }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<Component[]> pairs) {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            foreach (Component c in original.components) {
                Component n = c is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType()));
                map[c] = n;
                pairs.Add(new[] { c, n });
            }
            foreach (Transform t in original.transform.children) { CopyTree(t.gameObject, copy.transform, map, pairs); }
            return copy;
        }

        /// <summary>
        /// Unity's Instantiate also copies private fields marked SerializeField, serializable
        /// classes and structs, and types such as Color. Those fields keep the clone's defaults
        /// here, while public fields marked NonSerialized are still copied.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type) {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        }

        // The kinds of field Unity keeps in a scene.
        static bool Kept(Type t) {
            if (t.IsArray) { return Kept(t.GetElementType()); }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return Kept(t.GetGenericArguments()[0]); }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3) || typeof(Object).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<Object, Object> map) {
            Object o = value as Object;
            Object mapped;
            if ((object)o != null) { return map.TryGetValue(o, out mapped) ? mapped : o; }
            Array array = value as Array;
            if (array != null) {
                Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { a.SetValue(Remap(array.GetValue(i), map), i); }
                return a;
            }
            IList list = value as IList;
            if (list != null) {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) { l.Add(Remap(item, map)); }
                return l;
            }
            return value;
        }
    }
}
