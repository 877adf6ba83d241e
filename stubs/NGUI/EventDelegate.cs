// Stand-in for NGUI's EventDelegate: a list entry that calls a method, given either as a delegate or as a target and a method name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate {
    public delegate void Callback();

    public bool oneShot = false;

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;

    public EventDelegate() {
    }

    public EventDelegate(Callback call) {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName) {
        mTarget = target;
        mMethodName = methodName;
    }

    public MonoBehaviour target {
        get { return mTarget; }
        set { mTarget = value; mCallback = null; }
    }

    public string methodName {
        get { return mCallback != null ? mCallback.Method.Name : mMethodName; }
        set { mMethodName = value; mCallback = null; }
    }

    public bool isValid {
        get {
            if (mCallback != null) {
                // A callback on a destroyed component or object is skipped.
                UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
                return ReferenceEquals(owner, null) || !(owner == null);
            }
            return !(mTarget == null) && !string.IsNullOrEmpty(mMethodName);
        }
    }

    // Calls the method; false when its target is gone or has no such method.
    public bool Execute() {
        if (!isValid) {
            return false;
        }
        if (mCallback != null) {
            mCallback();
            return true;
        }
        MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
        if (method == null) {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType().Name);
            return false;
        }
        try {
            method.Invoke(mTarget, null);
        } catch (TargetInvocationException e) {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    static MethodInfo FindMethod(Type type, string name) {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType) {
            // Only methods that take no parameters are found here, on the type or its bases.
            // NGUI's EventDelegate can also call methods that take parameters, which it fills from
            // its parameter list.
            MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            if (m != null) {
                return m;
            }
        }
        return null;
    }

    bool Matches(Callback call) {
        if (mCallback != null) {
            return mCallback == call;
        }
        return call != null && ReferenceEquals(call.Target, mTarget) && call.Method.Name == mMethodName;
    }

    bool Matches(EventDelegate other) {
        if (other.mCallback != null) {
            return Matches(other.mCallback);
        }
        return mCallback == null && ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
    }

    public override string ToString() {
        if (mCallback != null) {
            return mCallback.Method.DeclaringType.Name + "/" + mCallback.Method.Name;
        }
        return (mTarget != null ? mTarget.GetType().Name : "null") + "/" + mMethodName;
    }

    // Runs every entry in order; one-shot entries are removed after they ran.
    public static void Execute(List<EventDelegate> list) {
        if (list == null) {
            return;
        }
        EventDelegate[] entries = list.ToArray();
        foreach (EventDelegate del in entries) {
            if (del == null) {
                continue;
            }
            del.Execute();
            if (del.oneShot) {
                list.Remove(del);
            }
        }
    }

    // Replaces the whole list with this one callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback) {
        if (list == null) {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del) {
        if (list == null) {
            return;
        }
        list.Clear();
        list.Add(del);
    }

    // Adds the callback unless the list already calls it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false) {
        if (list == null) {
            return null;
        }
        foreach (EventDelegate existing in list) {
            if (existing != null && existing.Matches(callback)) {
                return existing;
            }
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate del) {
        if (list == null || del == null) {
            return;
        }
        foreach (EventDelegate existing in list) {
            if (existing != null && existing.Matches(del)) {
                return;
            }
        }
        list.Add(del);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback) {
        if (list == null) {
            return false;
        }
        for (int i = 0; i < list.Count; i++) {
            if (list[i] != null && list[i].Matches(callback)) {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
