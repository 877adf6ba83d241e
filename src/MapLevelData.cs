using UnityEngine;

public class MapLevelData : MonoBehaviour {
	private LevelManager LM;

	public AudioSource audio;
	public AudioClip buttonClick, popupClose, sliderSwipe, weaponUpgrade, weaponOpened, hatchConcreteSlide, hatchClose;

	private bool initLevelData = false;

	// Use this for initialization
	void Awake () {
		LM = LevelManager.Instance;
	}

	// Use this for initialization
	void Start () {
		audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!LM.LMLoaded) return;

		// Runs once after loading finishes; later frames return here.
		if (initLevelData) return;

		// With no saved sound effects volume, volume defaults to full (1).
		audio.volume = PlayerPrefs.GetFloat ("sfx_value", 1);

		initLevelData = true;
	}
}
