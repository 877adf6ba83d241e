// Stand-in for LeanTween's LeanTweenType: the easing curves a tween can follow.
public enum LeanTweenType {
    notUsed,
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeOutBounce
}
