// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: messages, Invoke and coroutines run by the PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        internal bool awoken, started, enabledCalled;
        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        /// <summary>
        /// A plain string comparison here, so a tag that is not defined just gives false; Unity
        /// logs an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) { return owner.tag == t; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string method) { owner.SendMessage(method); }
        public void SendMessage(string method, object value) { owner.SendMessage(method, value); }
        public void SendMessage(string method, object value, SendMessageOptions o) { owner.SendMessage(method, value, o); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled {
            get { return enabledFlag; }
            set {
                if (enabledFlag == value) return;
                enabledFlag = value;
                PlayerLoop.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            IEnumerator e = PlayerLoop.CallForEnumerator(this, methodName, value);
            return e == null ? null : PlayerLoop.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, r => r.Runs(routine)); }
        public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutines(this, r => r == routine); }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, r => r.method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal int waitFrame;
        internal bool endOfFrame;
        internal bool done;
        internal bool Runs(IEnumerator e) { foreach (IEnumerator s in stack) if (s == e) return true; return false; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Every operation counts as done at once here, with progress 1, so a coroutine waiting on
        /// one resumes without delay; Unity's operations finish over later frames.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }
}
