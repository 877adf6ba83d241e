/*
 * Shows a floating damage number: go moves the label under the PVP_Panel object, sets its colour
 * and text, and a coroutine fades it in while rising 40 units, then fades it out and destroys it.
 */
using UnityEngine;
using System.Collections;

public class DamageLabel : MonoBehaviour {

    public void go(string damage, GameObject panel, Vector2 lastPos, Color? color = null) {
        gameObject.transform.parent = GameObject.Find("PVP_Panel").transform;
        gameObject.transform.localScale = new Vector3(3f, 3f, 1f);
        gameObject.transform.localPosition = new Vector3(lastPos.x, lastPos.y, 1f);

        StartCoroutine("animStart");

        // A null colour falls back to white.
        color = color ?? Color.white;
        gameObject.GetComponent<UILabel>().color = (Color)color;
        gameObject.GetComponent<UILabel>().text = damage;
    }

    IEnumerator animStart() {
        Vector3 pos;

        pos = gameObject.transform.localPosition;
        TweenAlpha.Begin(gameObject, 0.5f, 1f);
        TweenPosition.Begin(gameObject, 0.5f, new Vector3(pos.x, pos.y + 40f, 0f));
        // Waiting 0.8 s holds the label fully shown for 0.3 s after the 0.5 s tweens.
        yield return new WaitForSeconds(0.8f);

        TweenAlpha.Begin(gameObject, 0.2f, 0.0f);
        yield return new WaitForSeconds(0.3f);
        Destroy(gameObject);
    }
}
