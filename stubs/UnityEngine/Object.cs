// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): only the members that src/ and the example call, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object equals null and converts to false.
        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// A component passed in throws InvalidCastException in this stub. Unity clones the
        /// component's whole object and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original) { return Engine.Copy((GameObject)original); }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { Engine.destroys.Add(obj); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name) {
            this.name = name;
            activeSelf = true;
            Engine.objects.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        public bool activeInHierarchy {
            get { return activeSelf && !prefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T AddComponent<T>() where T : Component {
            return (T)Attach(Activator.CreateInstance<T>());
        }

        internal Component Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            if (Engine.started && activeInHierarchy) { Engine.Awake(c); }
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) { if (c is T) { return (T)(object)c; } }
            return default(T);
        }

        public Component GetComponent(string type) {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public void SetActive(bool value) {
            activeSelf = value;
            if (Engine.started && activeInHierarchy) { Engine.AwakeAll(this); }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            if (!activeInHierarchy) { return; }
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour) { received |= Engine.Call(c, methodName, value); }
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                // Unity reports a missing receiver as an error in its log. This stub only writes a
                // plain line to standard output.
                Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        // A name, or a path of names, of an active object.
        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.objects) {
                if (!go.activeInHierarchy) { continue; }
                if (!name.Contains("/") && go.name == name) { return go; }
                if (name.Contains("/") && go.transform.parent == null) {
                    Transform t = go.transform.FindChild(name.Substring(name.IndexOf('/') + 1));
                    if (name.StartsWith(go.name + "/") && t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
                }
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
        internal bool awoken, started;
    }

    public class Behaviour : Component {
        /// <summary>
        /// This is a plain field, so setting it calls neither OnEnable nor OnDisable, as Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal float resumeAt;
        internal bool stopped;
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Run(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = Engine.Method(GetType(), methodName);
            return Engine.Run(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        public void StopCoroutine(string methodName) {
            foreach (Coroutine c in Engine.routines) { if (c.owner == this && c.methodName == methodName) { c.stopped = true; } }
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in Engine.routines) { if (c.owner == this && c.methodName != "Invoke") { c.stopped = true; } }
        }

        public void Invoke(string methodName, float time) { Engine.Run(this, Later(methodName, time), "Invoke"); }

        IEnumerator Later(string methodName, float time) {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName, null);
        }
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component {
        internal Transform mParent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 localEulerAngles;

        /// <summary>
        /// The localPosition is kept, so the world position moves with the new parent. Unity's
        /// parent setter keeps the world position and changes the local one.
        /// </summary>
        public Transform parent {
            get { return mParent; }
            set {
                if (mParent != null) { mParent.children.Remove(this); }
                mParent = value;
                if (value != null) { value.children.Add(this); }
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        // A child's name, or a path of names below this transform.
        public Transform FindChild(string name) {
            Transform t = this;
            foreach (string part in name.Split('/')) {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) { return null; }
            }
            return t;
        }

        public Vector3 position {
            // The parents' local positions are only summed, ignoring their rotation and scale,
            // which Unity applies.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }
    }
}
