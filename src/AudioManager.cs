using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	LevelManager LM;
	public AudioSource audio;
	public AudioClip mainTheme;
	public List<AudioClip> levelThemes;

	public float initVolume;

	bool initAudio = false;
	float audioTimer;

	private static AudioManager _instance;

	public static AudioManager Instance {
		
		get {
			if (_instance == null) {
				_instance = GameManager.AddMainComponent<AudioManager> ();
			}

			return _instance;
		}
		} 

	// Use this for initialization
	void Awake () {
	
		LM = LevelManager.Instance;

		// Start looks up this AudioSource, so it must be added here in Awake, which runs first.
		gameObject.AddComponent<AudioSource> ();
		gameObject.AddComponent<Animation> ();
	}

	void Start () {
	
		audio = GetComponent<AudioSource> ();
		audio.playOnAwake = false;
		audio.loop = true;
		mainTheme = Resources.Load<AudioClip> ("Audio/MainTheme");

		audio.clip = mainTheme;
	}

	void OnLevelWasLoaded (int level) {
	
		//Loads the AudioSource when the GameManager is changed from
		//the main menu to the game
		if (Application.loadedLevelName == "Lotta_Sata") {

			//If audio does not exist, it is created by finding it
			//on the GameObject
			if (audio == null) {
			
				audio = GetComponent<AudioSource>();
			}

			audio.loop = true;
			audio.clip = mainTheme;

			audio.Play ();
		}
	}

	// Update is called once per frame
	void Update () {
	
		//Gets the intended volume of the game and starts the music
		//once the level manager is loaded
		if (LM.LMLoaded && !initAudio) {

			// Runs once, when LM first reports loaded; with no saved volume it plays at 1.
			initVolume = PlayerPrefs.GetFloat("music_value", 1f);
			audio.volume = initVolume;
			audio.Play();
			initAudio = true;
		}

		//Checks to see if it is on the Lotta Sata scene
		if (Application.loadedLevelName == "Lotta_Sata") {
	
			//Checks to see if a theme has been started through PlayMusicTheme
			if(audioTimer > 0) {

				//Checks to see if the amount of seconds passed, in this case
				//20 minutes, is greater than the limit
				if (Time.time - audioTimer > 1200.0f) {
					//Stops looping the audio if the timer is up
					audio.loop = false;
				}
			}

			// Fading only happens once looping has been switched off by the twenty-minute check.
			if(!audio.loop) {

				//Fades out the background music over its last seconds
				if(audio.clip.length - audio.time <= 10.0f && audio.volume > 0) {
					// Volume drops by half a unit per second, so from 1.0 it reaches zero after
					// two seconds, about eight seconds before the clip ends.
					audio.volume -= Time.deltaTime / 2.0f;
				}
			}
		}
	}

	//Passes the audio into music manager as a string
	public void PlayMusicTheme (string music) {

		//Loads the passed in String as the audio clip
		audio.clip = Resources.Load<AudioClip>("Audio/" + music);
		// Each new theme loops again and restarts the twenty-minute count.
		audio.loop = true;
		//Gets the initialized volume of the player's music
		audio.volume = initVolume;

		//Plays the music
		audio.Play();
		//Sets the time audio played to a Float to tell how long the music has been active
		audioTimer = Time.time;
	}

	//Plays a sound over the background music
	public void PlaySingleShot(AudioClip clip) {

		audio.PlayOneShot (clip);
	}
}
