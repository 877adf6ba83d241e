// Stand-in for NGUI's UIDragDropItem: an item the player drags; start, move and release reach the subclass, and its grid is laid out again.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour {
    public bool interactable = true;

    protected Transform mParent;
    protected UIGrid mGrid;
    protected bool mDragging = false;

    // The whole gesture: picks the item up, moves it to the given local position and lets go.
    public void Drag(Vector3 toLocalPosition) {
        if (!interactable || mDragging || !gameObject.activeInHierarchy) {
            return;
        }
        mDragging = true;
        OnDragDropStart();
        OnDragDropMove(toLocalPosition - transform.localPosition);
        mDragging = false;
        OnDragDropRelease(null);
    }

    // The same gesture for typed input: the item keeps its depth.
    public void DragTo(float x, float y) {
        Drag(new Vector3(x, y, transform.localPosition.z));
    }

    protected virtual void OnDragDropStart() {
        mParent = transform.parent;
        mGrid = mParent != null ? mParent.GetComponentInParent<UIGrid>() : null;
    }

    protected virtual void OnDragDropMove(Vector3 delta) {
        transform.localPosition += delta;
    }

    // Dropped on the given surface (null: on nothing); the grid closes up around the item.
    protected virtual void OnDragDropRelease(GameObject surface) {
        if (mGrid != null) {
            mGrid.repositionNow = true;
        }
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd() {
        mParent = null;
        mGrid = null;
    }
}
