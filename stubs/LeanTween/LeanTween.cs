// Stand-in for LeanTween: tweens of position, scale and values, advanced every frame by a hidden runner object kept across scenes.
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween {
    static readonly List<LTDescr> mTweens = new List<LTDescr>();
    static LeanTweenRunner mRunner;

    const string RunnerName = "~LeanTween";

    // Makes the runner that advances the tweens, once per run of the player: a player started
    // afresh no longer holds the old runner, and the old tweens go with it.
    public static void init() {
        if (mRunner != null && GameObject.Find(RunnerName) == mRunner.gameObject) {
            return;
        }
        mTweens.Clear();
        GameObject go = new GameObject(RunnerName);
        mRunner = go.AddComponent<LeanTweenRunner>();
        UnityEngine.Object.DontDestroyOnLoad(go);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) {
        LTDescr d = new LTDescr(gameObject, LTDescr.Kind.MoveLocal, time);
        d.to = to;
        return Add(d);
    }

    // Along a path of four-point curves (start, the end's control, the start's control, end).
    public static LTDescr moveLocal(GameObject gameObject, Vector3[] to, float time) {
        LTDescr d = new LTDescr(gameObject, LTDescr.Kind.MoveLocalPath, time);
        d.path = (Vector3[])to.Clone();
        return Add(d);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) {
        LTDescr d = new LTDescr(gameObject, LTDescr.Kind.MoveLocalY, time);
        d.to = new Vector3(0f, to, 0f);
        return Add(d);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
        LTDescr d = new LTDescr(gameObject, LTDescr.Kind.Scale, time);
        d.to = to;
        return Add(d);
    }

    // A number from one value to another, handed to the setOnUpdate callback each frame.
    public static LTDescr value(GameObject gameObject, float from, float to, float time) {
        LTDescr d = new LTDescr(gameObject, LTDescr.Kind.Value, time);
        d.from = new Vector3(from, 0f, 0f);
        d.to = new Vector3(to, 0f, 0f);
        return Add(d);
    }

    // Stops every tween on the object where it is, without their callbacks.
    public static void cancel(GameObject gameObject) {
        for (int i = mTweens.Count - 1; i >= 0; i--) {
            if (ReferenceEquals(mTweens[i].target, gameObject)) {
                mTweens[i].finished = true;
                mTweens.RemoveAt(i);
            }
        }
    }

    public static bool isTweening(GameObject gameObject) {
        foreach (LTDescr d in mTweens) {
            if (ReferenceEquals(d.target, gameObject) && !d.finished) {
                return true;
            }
        }
        return false;
    }

    static LTDescr Add(LTDescr d) {
        init();
        mTweens.Add(d);
        return d;
    }

    // One frame for every tween; tweens of destroyed objects are dropped.
    internal static void Advance(float deltaTime) {
        LTDescr[] running = mTweens.ToArray();
        foreach (LTDescr d in running) {
            if (d.finished) {
                continue;
            }
            if (d.target == null) {
                d.finished = true;
                mTweens.Remove(d);
                continue;
            }
            if (d.Step(deltaTime)) {
                d.finished = true;
                mTweens.Remove(d);
                if (d.onComplete != null) {
                    d.onComplete();
                }
            }
        }
    }

    internal static void RunnerGone(LeanTweenRunner runner) {
        if (ReferenceEquals(mRunner, runner)) {
            mRunner = null;
        }
    }
}
