// Stand-in for UnityEngine.GameObject: components, active state, tags and the finders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool persistent;
        internal bool isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool detached) {
            this.name = name;
            Transform t = new Transform();
            t.Attach(this);
            components.Add(t);
            isAsset = PlayerLoop.BuildingAsset;
            if (!detached) PlayerLoop.AddRoot(this);
        }
        public GameObject(string name, params Type[] types) : this(name) { foreach (Type t in types) AddComponent(t); }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy {
            get { Transform p = transform.parent; return activeSelfFlag && (p == null || p.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) PlayerLoop.ActiveChanged(this, now);
        }

        /// <summary>
        /// Any string is compared as it stands here, while Unity reports an error for a tag that is
        /// not defined in the tag manager.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                Type req = ((RequireComponent)a).type;
                if (req != null && GetComponent(req) == null) AddComponent(req);
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string typeName) {
            foreach (Component c in components) if (!c.destroyed && c.GetType().Name == typeName) return c;
            return null;
        }
        public T[] GetComponents<T>() {
            List<T> list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            // The starting object is tested by activeSelf only, so under an inactive parent its
            // components are still found here, while Unity returns only components on objects
            // active in the hierarchy.
            foreach (T c in PlayerLoop.InTree<T>(transform, includeInactive)) return c;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return new List<T>(PlayerLoop.InTree<T>(transform, includeInactive)).ToArray();
        }
        public T GetComponentInParent<T>() {
            for (Transform t = transform; t != null; t = t.parent) {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void SendMessage(string method, object value, SendMessageOptions options) {
            bool found = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && PlayerLoop.CallByName((MonoBehaviour)c, method, value, false)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
                foreach (GameObject r in PlayerLoop.Roots())
                    if (r.name == parts[0] && r.activeInHierarchy) {
                        Transform t = r.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (Transform t in PlayerLoop.InTree<Transform>(null, false)) if (t.gameObject.name == name) return t.gameObject;
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, while Unity throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform t in PlayerLoop.InTree<Transform>(null, false)) if (t.gameObject.tag == tag) list.Add(t.gameObject);
            return list.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
