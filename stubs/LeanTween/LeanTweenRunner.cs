// Stand-in for LeanTween's hidden runner: the component on the kept "~LeanTween" object that advances the tweens each frame.
using UnityEngine;

internal sealed class LeanTweenRunner : MonoBehaviour {
    void Update() {
        LeanTween.Advance(Time.deltaTime);
    }

    void OnDestroy() {
        LeanTween.RunnerGone(this);
    }
}
