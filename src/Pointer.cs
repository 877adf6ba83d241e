/*
 * Shows a user's avatar on the map and, once the level manager has loaded, bobs the pointer in a
 * looping tween while the map is idle, cancelling it when the map is busy.
 */
using UnityEngine;

public class Pointer : MonoBehaviour
{
	public UITexture avatar;

	public string userId;

	public string userName;

	public int score;

	public AudioSource audio;

	public bool isMyPointer;

	public bool isSurvivalPointer;

	private LevelManager LM;

	private bool isAnimating;

	public Pointer()
	{
	}

	private void Awake()
	{
		LM = LevelManager.Instance;
	}

	private void Start()
	{
	}

	private void OnEnable()
	{
		// Only the local player's pointer gets an avatar, and only if data for userId is already
		// cached.
		if (isMyPointer && LM.fbUsersData.ContainsKey(userId))
		{
			avatar.mainTexture = LM.fbUsersData[userId].fbTexture;
		}
	}

	private void Update()
	{
		if (!LM.LMLoaded)
		{
			return;
		}
		audio.volume = PlayerPrefs.GetFloat("sfx_value", 1f);
		if (LM.isMapBusy)
		{
			if (LeanTween.isTweening(base.gameObject))
			{
				LeanTween.cancel(base.gameObject);
				// Clearing the flag lets the bob restart once the map is free.
				isAnimating = false;
			}
		}
		else if (!isAnimating && isMyPointer)
		{
			// This is checked first, so a pointer with both flags set bobs to 53, not 100.
			LeanTween.moveLocalY(base.gameObject, 53f, 0.5f).setLoopPingPong();
			isAnimating = true;
		}
		else if (!isAnimating && isSurvivalPointer)
		{
			LeanTween.moveLocalY(base.gameObject, 100f, 0.5f).setLoopPingPong();
			isAnimating = true;
		}
	}
}
