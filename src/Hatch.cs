/*
 * Relays three hatch events (finish, fall start, fall down) from public methods to delegate fields
 * that other scripts assign, and holds two labels for mission and hint text.
 */
using UnityEngine;


public class Hatch : MonoBehaviour {
    #region delegates
    public delegate void OnFinished();
    public OnFinished Finish;
    public delegate void OnHatchFallDown();
    public OnHatchFallDown HatchFallDown;
    public delegate void OnHatchFallStarted();
    public OnHatchFallStarted HatchFallStart;
    #endregion
    public UILabel mission;
    public UILabel hintLabel;

    /// <summary>
    /// Each of these methods invokes its delegate with no null check, so the matching field must be
    /// assigned before the method is called.
    /// </summary>
    public void OnFinish() {
        Finish();
    }
    public void OnFallDown() {
        HatchFallDown();
    }
    public void OnHatchFallStart() { HatchFallStart(); }
    private void Start() {
        
    }



    private void Update() {
        
    }
}
