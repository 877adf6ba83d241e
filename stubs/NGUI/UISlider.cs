// Stand-in for NGUI's UISlider: a progress bar the player drags; setting value is the drag.
public class UISlider : UIProgressBar {
}
