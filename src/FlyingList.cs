using UnityEngine;

/// <summary>
/// The dots a cleared block sends to its power gauge. It sits switched off under the block with
/// the dots (FlyingDot) as its children; generate sends each of them along its curve to the gauge.
/// </summary>
public class FlyingList : MonoBehaviour {

    /// <summary>
    /// Sends every dot of this list from the block to endPos, both in the panel's space. The dots
    /// move over to the panel, so they fly on after the block is gone.
    /// </summary>
    public void generate(GameObject panel, Vector2 endPos) {
        FlyingDot[] dots = GetComponentsInChildren<FlyingDot>(true);
        for (int i = 0; i < dots.Length; i++) {
            // A dot finds its block when it is switched on, so it is switched on before it flies.
            if (!dots[i].gameObject.activeSelf) {
                dots[i].gameObject.SetActive(true);
            }
            dots[i].generate(panel, endPos);
        }
    }
}
