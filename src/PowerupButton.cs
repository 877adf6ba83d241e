/*
 * Waits until the level manager reports it has loaded, then checks saved flags for this button's
 * powerup type once: it shows a looping bobbing marker if any flag is set, otherwise it hides the
 * marker and cancels its tween.
 */
using UnityEngine;

public class PowerupButton : MonoBehaviour
{
	private LevelManager LM;
	public PowerupType powerupType = PowerupType.NONE;
	public GameObject newItem;

	/// <summary>
	/// Set true after the one check; setting it false again repeats the check on the next frame.
	/// </summary>
	public bool initPowerupButton;
	bool _isNew;

	public enum PowerupType{NONE, BUS, WALL}

	void Awake()
	{
		LM = LevelManager.Instance;
	}

	void Start()
	{
		
	}

	void Update()
	{
		if(LM.LMLoaded)
		{
			if (!initPowerupButton)
			{
				// NONE matches no case, so _isNew keeps its previous value.
				switch (powerupType)
				{
				case PowerupType.BUS:
					// The marker shows if any of keys 0 through 3 holds 1; an absent key reads as
					// 0.
					_isNew = EncryptedPlayerPrefs.GetInt(LevelSets.BusLandItemKey(0), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.BusLandItemKey(1), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.BusLandItemKey(2), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.BusLandItemKey(3), 0) == 1;
					break;
				case PowerupType.WALL:
					_isNew = EncryptedPlayerPrefs.GetInt(LevelSets.WallLandItemKey(4), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.WallLandItemKey(0), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.WallLandItemKey(1), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.WallLandItemKey(2), 0) == 1 || EncryptedPlayerPrefs.GetInt(LevelSets.WallLandItemKey(3), 0) == 1;
					break;
				}

				if (_isNew)
				{
					newItem.SetActive(true);
					// Moves the marker to local Y 48 over 0.5 seconds, then back, repeating.
					LeanTween.moveLocalY(newItem, 48f, 0.5f).setLoopPingPong();
				}
				else
				{
					newItem.SetActive(false);
					if (LeanTween.isTweening(newItem))
					{
						LeanTween.cancel(newItem);
					}
				}

				initPowerupButton = true;
			}
		}
	}
}
