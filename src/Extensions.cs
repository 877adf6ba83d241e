/*
 * Extension methods on Transform: a depth-first search by name, and three coroutines that ease
 * scale, local position or renderer alpha over a set number of seconds. The move and alpha
 * coroutines wait a delay first, then pass the GameObject to a callback when the loop ends.
 */
using System.Collections;
using UnityEngine;

public static class Extensions
{
    public delegate void OnMoveObjectFinished(GameObject go);
    public delegate void OnAlphaObjectFinished(GameObject go);

    /// <summary>
    /// Pre-order search: the target is checked before its children, the first match in child order
    /// wins, and null means no match.
    /// </summary>
    public static Transform Search(this Transform target, string name)
    {
        if (target.name == name) return target;

        for (int i = 0; i < target.childCount; ++i)
        {
            Transform tar = Search(target.GetChild(i), name);
            if (tar != null) return tar;

        }
        return null;
    }


    public static IEnumerator SmoothScale(this Transform target, Vector2 scaleFrom, Vector2 scaleTo, float sec)
    {
        if (target == null)
        {
            yield break;
        }

        float i = 0;
        while (i <= 1f)
        {
            // The depth scale is kept; only x and y are eased.
            Vector3 scale = Vector2.Lerp(scaleFrom, scaleTo, Mathf.SmoothStep(0f, 1f, i));
            scale.z = target.localScale.z;
            target.localScale = scale;
            // The loop can stop just short of 1, so the final assignment below sets the exact end
            // scale.
            i += Time.deltaTime / sec;
            yield return null;
        }
        target.localScale = new Vector3(scaleTo.x, scaleTo.y, target.localScale.z);
    }

    public static IEnumerator SmoothMove(this Transform target, Vector3 startPos, Vector3 endPos, float time, float delay, OnMoveObjectFinished callback)
    {
        yield return new WaitForSeconds(delay);
        if (target != null)
        {
            float i = 0;
            while (i <= 1f)
            {
                // Progress is added before the Lerp, which clamps, so the last frame lands on
                // endPos.
                i += Time.deltaTime / time;
                target.localPosition = Vector3.Lerp(startPos, endPos, i);
                yield return null;
            }

            callback(target.gameObject);
        }
    }


    public static IEnumerator SmoothAlpha(this Transform target, float from, float to, float time, float delay, OnAlphaObjectFinished callback)
    {
        yield return new WaitForSeconds(delay);
        if (target == null)
            yield break;

        Color _color = target.GetComponent<Renderer>().material.color;
        float i = 0;
        while (i <= 1f)
        {
            i += Time.deltaTime / time;
            // For example, from 0 to 1 at i = 0.5 gives an alpha of 0.5.
            _color.a = Mathf.MoveTowards(from, to, Mathf.SmoothStep(0f, 1f, i));
            target.GetComponent<Renderer>().material.color = _color;
            yield return null;
        }

        callback(target.gameObject);
    }


}
