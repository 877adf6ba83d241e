// Stand-in for NGUI's NGUITools: adding a prefab copy under a parent, switching children on and off, and the spring step.
using UnityEngine;

public static class NGUITools {
    // A copy of the prefab as the parent's child, at the parent's origin and scale.
    public static GameObject AddChild(GameObject parent, GameObject prefab) {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        if (go != null && parent != null) {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActiveChildren(GameObject go, bool state) {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) {
            t.GetChild(i).gameObject.SetActive(state);
        }
    }

    // Share of the remaining distance a spring of this strength covers in deltaTime.
    internal static float SpringFactor(float strength, float deltaTime) {
        if (strength <= 0f) {
            return 0f;
        }
        return 1f - (float)System.Math.Exp(-strength * Mathf.Min(deltaTime, 1f));
    }
}
