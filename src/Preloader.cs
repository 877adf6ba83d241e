/*
 * Holds a loading slider reference and a flag that StartSlider sets.
 */
using UnityEngine;

public class Preloader : MonoBehaviour {

	public UISlider loaderSlider;
	
	bool startSlider;

	void Start() {
	}

	void Update() {
	}

	void StartSlider() {
		startSlider = true;
	}
}
