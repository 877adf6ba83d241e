/*
 * Activates the Google Play Games platform on start and starts sign-in automatically when the
 * active scene is "MainScene". In other scenes, once LevelManager reports it is loaded, Update
 * sets up the rewards badge a single time, bobbing it when the encrypted "HAS_REWARDS" flag equals
 * 1. The achievements button opens the achievements popup when the player is signed in, and
 * otherwise starts sign-in.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class GPGSAuthenticate : MonoBehaviour {
	public UISprite achAvailable;

	public  bool init = false;

    void Start(){
		PlayGamesPlatform.Activate ();
		if (SceneManager.GetActiveScene().name == "MainScene") {
			Authenticate ();
		}
	}

	void Update(){

		if (SceneManager.GetActiveScene ().name == "MainScene") {
			return;
		}
		if (!LevelManager.Instance.LMLoaded) {
			return;
		}
		// The flag makes the badge setup run once per component; setting it back to false redoes
		// the setup on the next frame.
		if (init) {
			return;
		}

		LeanTween.cancel (achAvailable.gameObject);
		// Resetting the position before the tween starts makes the ping-pong bob between y 64 and
		// 56.
		achAvailable.transform.localPosition = new Vector3 (58, 64, 0);

		if (EncryptedPlayerPrefs.GetInt ("HAS_REWARDS", 0) == 1) {
			achAvailable.gameObject.SetActive (true);
			LeanTween.moveLocalY (achAvailable.gameObject, 56f, 0.5f).setLoopPingPong ();
		}
		else {
			achAvailable.gameObject.SetActive (false);
			LeanTween.cancel (achAvailable.gameObject);
			achAvailable.transform.localScale = Vector3.one;
		}

		init = true;
	}

	public void OnAchivementsButtonClick(){

		if (UnityEngine.Social.localUser.authenticated) {
			LevelManager.Instance.PlaySingleShot (LevelManager.Instance.mapLevelData.buttonClick);
			LevelManager.Instance.popupContainer.achievementsPopup.show = true;
		} else {
			Authenticate ();	
		}
	}

	public static void Authenticate(){
		UnityEngine.Social.localUser.Authenticate ((bool success) => {
			if (success) {
				if(SceneManager.GetActiveScene().name == "MainSceneV"){
					LevelManager.Instance.PlaySingleShot (LevelManager.Instance.mapLevelData.buttonClick);
					LevelManager.Instance.popupContainer.achievementsPopup.show = true;
				}
				Debug.Log("Authenticated");
			}
			else {
				Debug.Log("Unsuccessful athentication");
			}
			// Runs after both success and failure.
			if(SceneManager.GetActiveScene().name != "MainSceneV"){
				SceneManager.LoadScene("MainSceneV");
			}
		});
		
	}

}
