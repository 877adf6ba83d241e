// Stand-in for NGUI's UIGrid: orders its children (by name, position or the subclass's Sort) and lays them out in cells.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour {
    public delegate void OnReposition();

    public enum Arrangement { Horizontal, Vertical }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    // Custom with no onCustomSort hands the list to Sort, which keeps the child order unless a
    // subclass sorts it.
    public Sorting sorting = Sorting.Custom;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    // Set to lay the grid out again on its next Update or LateUpdate.
    public bool repositionNow = false;

    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    protected virtual void Start() {
        Reposition();
    }

    protected virtual void Update() {
        RepositionIfAsked();
    }

    protected virtual void LateUpdate() {
        RepositionIfAsked();
    }

    void RepositionIfAsked() {
        if (repositionNow) {
            repositionNow = false;
            Reposition();
        }
    }

    // The children the grid lays out, in the grid's order.
    public List<Transform> GetChildList() {
        Transform t = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) {
                list.Add(child);
            }
        }
        switch (sorting) {
            case Sorting.Alphabetic:
                list.Sort(SortByName);
                break;
            case Sorting.Horizontal:
                list.Sort(SortHorizontal);
                break;
            case Sorting.Vertical:
                list.Sort(SortVertical);
                break;
            case Sorting.Custom:
                if (onCustomSort != null) {
                    list.Sort(onCustomSort);
                } else {
                    Sort(list);
                }
                break;
        }
        return list;
    }

    public int GetIndex(Transform trans) {
        return GetChildList().IndexOf(trans);
    }

    public static int SortByName(Transform a, Transform b) {
        return string.CompareOrdinal(a.name, b.name);
    }

    public static int SortHorizontal(Transform a, Transform b) {
        return a.localPosition.x.CompareTo(b.localPosition.x);
    }

    // Top first.
    public static int SortVertical(Transform a, Transform b) {
        return b.localPosition.y.CompareTo(a.localPosition.y);
    }

    // Subclasses order the children here; the base keeps them in their transform order.
    protected virtual void Sort(List<Transform> list) {
    }

    // Sorts the children, puts them in that order among the transform's children and places
    // each in its cell, left to right and top to bottom from the grid's origin.
    public virtual void Reposition() {
        List<Transform> list = GetChildList();
        ApplySiblingOrder(list);

        int x = 0;
        int y = 0;
        foreach (Transform t in list) {
            float z = t.localPosition.z;
            if (arrangement == Arrangement.Horizontal) {
                t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
            } else {
                t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, z);
            }
            x++;
            if (maxPerLine > 0 && x >= maxPerLine) {
                x = 0;
                y++;
            }
        }

        if (onReposition != null) {
            onReposition();
        }
    }

    // The laid-out children take the places they held among all children, in the new order;
    // hidden children keep their places.
    void ApplySiblingOrder(List<Transform> ordered) {
        Transform t = transform;
        HashSet<Transform> laidOut = new HashSet<Transform>(ordered);
        List<Transform> all = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) {
            all.Add(t.GetChild(i));
        }
        int next = 0;
        for (int i = 0; i < all.Count; i++) {
            if (laidOut.Contains(all[i])) {
                all[i] = ordered[next++];
            }
        }
        for (int i = 0; i < all.Count; i++) {
            if (all[i].GetSiblingIndex() != i) {
                all[i].SetSiblingIndex(i);
            }
        }
    }
}
