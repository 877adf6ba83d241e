/*
 * Flies a coloured dot from its parent Block to a target point along a curved path. OnEnable
 * caches the Block, and generate depends on that cache: it moves the dot under a panel, copies the
 * block's particle colour, switches on the trail for the block's type and starts the tween. When
 * the tween ends, the dot destroys itself.
 */
using UnityEngine;

public class FlyingDot : MonoBehaviour {

    public TrailRenderer trailRed, trailGreen, trailBlue, trailOrange, trailPurple;

    Block parentBlock;



    /// <summary>
    /// Cached while the dot is still under its Block, because generate later reparents it.
    /// </summary>
    void OnEnable() {
        parentBlock = GetComponentInParent<Block>();
    }

    public void generate(GameObject panel, Vector2 endPos) {

        // Read before reparenting: the block's local position is reused as the dot's local
        // position under the panel.
        Vector2 startPos = parentBlock.transform.localPosition;

        transform.parent = panel.transform;
        transform.localPosition = (Vector3)startPos;
        transform.localScale = new Vector3(1f, 1f, 1f);

        GetComponent<UISprite>().color = parentBlock._particleColor;

        SetTrail(parentBlock);

        // The int overload excludes 400, so the offset runs from -200 to 199; a roll of 50 gives
        // -150, which raises both control points by 150 units.
        float range = (float)Random.Range(0, 400) - 200f;
        Vector2 midPos = (startPos + endPos) / 2;
        Vector2 midControl = new Vector2(midPos.x, midPos.y - range);
        Vector2 endControl = new Vector2(endPos.x, endPos.y - range);

        Vector3[] pathArray = new Vector3[4];
        pathArray[0] = (Vector3)startPos;
        pathArray[1] = (Vector3)midControl;
        pathArray[2] = (Vector3)endControl;
        pathArray[3] = (Vector3)endPos;

        // Moves along the four points for 1.5 s with an ease-out, then calls MoveComplete.
        LeanTween.moveLocal(gameObject, pathArray, 1.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(MoveComplete);
    }

    void MoveComplete() {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Only the trail for the block's type is activated; any other type activates none.
    /// </summary>
    void SetTrail(Block block) {
        switch (block._type) {
            case MainGameSystem.CommonBlock.PURPLE:
                trailPurple.gameObject.SetActive(true);
                trailPurple.GetComponent<Renderer>().material.renderQueue = 3504;
                break;
            case MainGameSystem.CommonBlock.ORANGE:
                trailOrange.gameObject.SetActive(true);
                trailOrange.GetComponent<Renderer>().material.renderQueue = 3504;
                break;
            case MainGameSystem.CommonBlock.GREEN:
                trailGreen.gameObject.SetActive(true);
                trailGreen.GetComponent<Renderer>().material.renderQueue = 3504;
                break;
            case MainGameSystem.CommonBlock.BLUE:
                trailBlue.gameObject.SetActive(true);
                trailBlue.GetComponent<Renderer>().material.renderQueue = 3504;
                break;
            case MainGameSystem.CommonBlock.RED:
                trailRed.gameObject.SetActive(true);
                trailRed.GetComponent<Renderer>().material.renderQueue = 3504;
                break;
        }
    }
}
