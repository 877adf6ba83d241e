/*
 * Builds the mission map once the level manager has loaded and handles the map's clicks and unlock
 * animation. Update reveals and styles each child MissionButton from two saved counters,
 * SEASON_LEVEL and ACHIEVED_LEVEL, places the pointer and centres the camera. When a newly reached
 * mission is found, it sets isMapBusy, and MovePointer slides the pointer to that mission.
 * OnMissionClick ignores clicks while isMapBusy is set. When the slide ends,
 * OnFinishedMovingObject marks that mission reached, shows popups for any wall, power strike,
 * weapon or survival mode it unlocks, and clears isMapBusy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MapMissions : MonoBehaviour
{
	/// <summary>
	/// Marker that sits 33 units above the current mission button; it is reparented onto whichever
	/// button it marks.
	/// </summary>
	public UISprite myPointer;
	public List<Pointer> pointers;
	
	private LevelManager LM;
	/// <summary>
	/// Set once the map is built, so the setup in Update runs a single time.
	/// </summary>
	private bool initMissions;
	/// <summary>
	/// Mission the pointer animates to. Set only when the saved achieved level equals the season
	/// level and a mission with the next id exists.
	/// </summary>
	private MissionButton targetMissionButton;
	/// <summary>
	/// Mission at the season level whose filled sprite is applied only after the pointer animation
	/// finishes.
	/// </summary>
	private MissionButton prevMissionButton;
	public MissionButton survivalButton;
	public UIDraggableCamera uiCamera;

	// Use this for initialization
	void Start ()
	{
		// Cached for Update, which dereferences LM every frame, so Start must have run first.
		LM = LevelManager.Instance;
	}
	
	// Update is called once per frame
	void Update ()
	{
		int playerLvl;
		int completedLvl;
		MissionButton[] missions;
		Vector3 camPos;
		MissionButton mission;
		int x;
		
		if (LM.LMLoaded && !initMissions) 
		{
			// Defaults are 0 for the season level and 1 for the achieved level when nothing is
			// saved.
			playerLvl = EncryptedPlayerPrefs.GetInt (EPPrefs.SEASON_LEVEL, 0);
			completedLvl = EncryptedPlayerPrefs.GetInt (EPPrefs.ACHIEVED_LEVEL, 1);
			
			// The new achieved level is written after completedLvl was read, so this frame still
			// uses the old value. A value equal to playerLvl triggers the unlock animation once;
			// on the next load the stored value is one higher and no animation runs.
			if (playerLvl < 260) 
			{
				EncryptedPlayerPrefs.SetInt (EPPrefs.ACHIEVED_LEVEL, playerLvl + 1);
			} 
			
			missions = GetComponentsInChildren<MissionButton>();
			// The camera offset is the negated origin expressed in the frame of the button at
			// index playerLvl - 1, or index 0 when nothing has been played.
			camPos = -missions[playerLvl <= 0 ? 0 : playerLvl - 1].transform.InverseTransformPoint(0f, 0f, 0f);
			for (x = 0; x < missions.Length; x++) 
			{
				mission = missions[x];
				// At the level cap of 260 the last mission is shown as finished, and
				// ACHIEVED_LEVEL is pinned to 260.
				if(playerLvl == 260 && mission.iD == playerLvl)
				{
					mission.buttonSprite.enabled = true;
					mission.NumberLabel.text = mission.iD.ToString();
					myPointer.transform.parent = mission.transform;
					myPointer.transform.localPosition = new Vector3(0, 33f, 0);
					SetMissionButtonSprite(mission);
					EncryptedPlayerPrefs.SetInt (EPPrefs.ACHIEVED_LEVEL, 260);
				}
				else if(mission.iD <= playerLvl)
				{
					mission.buttonSprite.enabled = true;
					mission.NumberLabel.text = mission.iD.ToString();
					if(mission.iD != playerLvl)
					{
						SetMissionButtonSprite(mission);
					}
					else
					{
						// Example: playerLvl 5 and completedLvl 5. Buttons 1–4 get filled sprites,
						// button 5 waits as prevMissionButton, and button 6 becomes the target
						// below.
						if(completedLvl == playerLvl)
						{
							prevMissionButton = mission;
						}
						else
						{
							SetMissionButtonSprite(mission);
						}
						myPointer.transform.parent = mission.transform;
						myPointer.transform.localPosition = new Vector3(0, 33f, 0);
					}
				}
				else if(mission.iD - completedLvl <= 0)
				{
					mission.buttonSprite.enabled = true;
					mission.NumberLabel.text = mission.iD.ToString();
					if(mission.iD == completedLvl)
					{
						myPointer.transform.parent = mission.transform;
						myPointer.transform.localPosition = new Vector3(0, 33f, 0);
					}
				}
				else if(mission.iD - completedLvl == 1 && completedLvl == playerLvl)
				{
					targetMissionButton = mission;
				}
			}
			print(EncryptedPlayerPrefs.GetInt(EPPrefs.SURVIVAL_RECORD, 0));
			// The survival button's record text comes from the saved SURVIVAL_RECORD, defaulting
			// to 0.
			survivalButton.waveRecord.text = string.Format(Localization.Get(LTypes.RECORD), EncryptedPlayerPrefs.GetInt(EPPrefs.SURVIVAL_RECORD, 0));
			uiCamera.transform.localPosition = camPos;
			if(targetMissionButton != null)
			{
				// Blocks mission clicks until OnFinishedMovingObject clears the flag.
				LM.isMapBusy = true;
				StartCoroutine(MovePointer (camPos));
			}
			initMissions = true;
		}
	}
	
	void OnFinishedMove()
	{
	}
	
	/// <summary>
	/// The click sound plays even when the map is busy and the click is ignored.
	/// </summary>
	public void OnMissionClick()
	{
		MissionButton mission;
		DialogCollection.DialogContainer dialogContainer;
		Hatch hatch;
		
		LM.PlaySingleShot(LM.mapLevelData.buttonClick);
		if(LM.isMapBusy)
			return;
		
		mission = UIButton.current.GetComponent<MissionButton>();
		LM.currentLevel = mission.iD;
		LM.missionPlayMode = mission.playMode;
		// Picks a random hint for the level, which is later shown on the hatch.
		LM.levelHint = LM.hintsArray [UnityEngine.Random.Range (0, LM.hintsArray.Length)];
		
		// Mission 0 is the survival entry. It stays locked until the achieved level reaches 110.
		if(mission.iD == 0 && EncryptedPlayerPrefs.GetInt(EPPrefs.ACHIEVED_LEVEL, 1) < 110)
		{
			LM.popupContainer.messagePopup.message.text = string.Format(Localization.Get(LTypes.NOT_AVAILABLE), 110);
			LM.popupContainer.messagePopup.show = true;
			return;
		}
		
		dialogContainer = LM.dCollection.GetDialogById(mission.iD);
		LM.popupContainer.loadingPopup.show = true;
		// The dialog is shown only if the mission has one and its LEVEL_HINT flag is still 0;
		// otherwise the slider popup opens.
		if(dialogContainer != null && EncryptedPlayerPrefs.GetInt (EPPrefs.LEVEL_HINT + mission.iD, 0) == 0)
		{
			LM.popupContainer.dialogPopup.dialogId = mission.iD;
			LM.popupContainer.dialogPopup.show = true;
		}
		else 
		{
			LM.popupContainer.sliderPopup.show = true;
			LM.popupContainer.sliderPopup.showPopup = true;
			LM.popupContainer.sliderPopup.initSliderPopup = false;
		}
		
		hatch = FindObjectOfType<Hatch>();
		// Ids above 0 read as a numbered mission, and anything else reads as survival.
		hatch.mission.text = (mission.iD > 0) ? Localization.Get(LTypes.MISSION) + " " + mission.iD : Localization.Get(LTypes.MISSION_SURVIVAL);
		hatch.hintLabel.text = Localization.Get(LM.levelHint);
	}
	
	void OnFinishedMovingObject(GameObject go)
	{
		Dictionary<string, float> wallParameters;
		WeaponCollection.WeaponContainer weapon;
		WeaponCollection.Rank rank;
		PowerStrikeCollection.Rank psRank;
		string weaponName;
		string psName;
		string currentPowerStrike;
		string[] names;
		string name;
		int wall;
		int count;
		
		// SmoothMove reports every moved object here, so only the pointer's arrival runs the
		// unlock logic.
		if(go.tag != "Pointer")
			return;
		
		myPointer.GetComponent<AudioSource>().Stop();
		myPointer.transform.parent = targetMissionButton.transform;
		myPointer.transform.localPosition = new Vector3(0, 33f, 0);
		targetMissionButton.NumberLabel.text = targetMissionButton.iD.ToString();
		// Applies the deferred filled sprite to the mission just completed.
		SetMissionButtonSprite(prevMissionButton);
		targetMissionButton.buttonSprite.enabled = true;
		
		// Walls 1 to 5 each unlock at their own mission, and only if the saved wall level is still
		// below that wall.
		for(wall = 1; wall <= 5; wall++)
		{
			wallParameters = Wall.GetWallParameters(wall);
			if((int)wallParameters[LTypes.openAtMission] == targetMissionButton.iD && EncryptedPlayerPrefs.GetInt(EPPrefs.WALL_LEVEL, 0) < wall)
			{
				LM.PlaySingleShot(LM.mapLevelData.weaponOpened);
				LM.popupContainer.messagePopup.message.text = string.Format(Localization.Get(LTypes.NEW_WALL_GET), wall);
				LM.popupContainer.messagePopup.title.text = Localization.Get(LTypes.NEW);
				LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.WALL_NEW;
				LM.popupContainer.messagePopup.sprite.spriteName = LTypes.WALL + wall;
				LM.popupContainer.messagePopup.wallRank = wall;
				LM.popupContainer.messagePopup.show = true;
				EncryptedPlayerPrefs.SetInt(LTypes.WALL + wall + EPPrefs.IS_NEW, 1);
				foreach(PowerupButton pu in FindObjectsOfType<PowerupButton>())
				{
					pu.initPowerupButton = false;
				}
			}
		}
		
		names = Enum.GetNames(typeof(PowerStrike.Name));
		for(int cPos = 0; cPos < names.Length; cPos++)
		{
			psName = names[cPos];
			currentPowerStrike = EncryptedPlayerPrefs.GetString(EPPrefs.ROBOT, LTypes.NONE);
			if(currentPowerStrike == LTypes.ROBOT_LEVEL_MAX)
				break;
			// At each robot level, the strikes of that level and all lower ones are skipped.
			if(psName == LTypes.POWERSTRIKE_EXCLUDED_1 || psName == LTypes.POWERSTRIKE_EXCLUDED_2)
				continue;
			if(currentPowerStrike == LTypes.ROBOT_LEVEL_3)
			{
				if(psName == LTypes.ROBOT_POWERSTRIKE_1 || psName == LTypes.ROBOT_POWERSTRIKE_2 || psName == LTypes.ROBOT_POWERSTRIKE_3)
					continue;
			}
			else if(currentPowerStrike == LTypes.ROBOT_LEVEL_2)
			{
				if(psName == LTypes.ROBOT_POWERSTRIKE_1 || psName == LTypes.ROBOT_POWERSTRIKE_2)
					continue;
			}
			else if(currentPowerStrike == LTypes.ROBOT_LEVEL_1)
			{
				if(psName == LTypes.ROBOT_POWERSTRIKE_1)
					continue;
			}
			
			name = psName.ToLower();
			psRank = LM.psCollection.GetPowerStrikeByName(psName).GetRankById(1);
			// Only rank 1 is checked, and a strike whose opened rank is already 1 or more is not
			// announced again.
			if(psRank.OpenAtMission != targetMissionButton.iD || EncryptedPlayerPrefs.GetInt(name + EPPrefs.OPENED_RANK, 0) >= 1)
				continue;
			
			LM.PlaySingleShot(LM.mapLevelData.weaponOpened);
			LM.popupContainer.messagePopup.message.text = string.Format(Localization.Get(LTypes.NEW_POWERSTRIKE), Localization.Get(name));
			LM.popupContainer.messagePopup.title.text = Localization.Get(LTypes.NEW);
			LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUS_NEW;
			LM.popupContainer.messagePopup.sprite.spriteName = name + EPPrefs.FULL;
			LM.popupContainer.messagePopup.show = true;
			EncryptedPlayerPrefs.SetInt(name + EPPrefs.IS_NEW, 1);
			foreach(PowerupButton pu in FindObjectsOfType<PowerupButton>())
			{
				pu.initPowerupButton = false;
			}
			EncryptedPlayerPrefs.SetInt(name + EPPrefs.OPENED_RANK, 1);
			EncryptedPlayerPrefs.SetString(EPPrefs.ROBOT, name);
			
			// The saved count defaults to 1, so the first unlock stores 2. Reaching the goal flags
			// achievements for reporting, but only while not yet reported.
			count = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), 1) + 1;
			if(count >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE][0])
			{
				if(EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + EPPrefs.IS_REPORTED, 0) == 0)
				{
					EncryptedPlayerPrefs.SetInt(EPPrefs.ACHIEVEMENTS_UPDATED, 1);
					UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;
				}
			}
			EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), count);
			EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + EPPrefs.IS_OPENED, 1);
			EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + EPPrefs.IS_COMPLITE, 
			                            EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + EPPrefs.IS_COMPLITE, 0) + 1);
		}
		
		names = Enum.GetNames(typeof(Weapon.Name));
		for(int WPos = 0; WPos < names.Length; WPos++)
		{
			weaponName = names[WPos];
			name = weaponName.ToLower();
			// Every rank from 1 to 5 of each weapon is tested. Any rank that opens at this mission
			// and is above the saved opened rank shows a popup and resets the hero buttons.
			for(int j = 1; j <= 5; j++)
			{
				weapon = LM.wCollection.GetWeaponByName(weaponName);
				rank = weapon.GetRankById(j);
				if(rank.OpenAtMission == targetMissionButton.iD)
				{
					if(EncryptedPlayerPrefs.GetInt(name + EPPrefs.OPENED_RANK, 0) < j)
					{
						LM.PlaySingleShot(LM.mapLevelData.weaponOpened);
						LM.popupContainer.messagePopup.message.text = string.Format(Localization.Get(LTypes.NEW_WEAPON), Localization.Get(name), j);
						LM.popupContainer.messagePopup.title.text = Localization.Get(LTypes.NEW);
						LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.WEAPON_NEW;
						LM.popupContainer.messagePopup.sprite.spriteName = name;
						LM.popupContainer.messagePopup.hero = weapon.Owner;
						LM.popupContainer.messagePopup.heroWeapon = name;
						LM.popupContainer.messagePopup.show = true;
						EncryptedPlayerPrefs.SetInt(name + EPPrefs.IS_NEW, 1);
						foreach(HeroButton hb in FindObjectsOfType<HeroButton>())
						{
							hb.initHeroButton = false;
						}
					}
				}
			}
		}
		
		// All unlock branches write into the same messagePopup, so when several match, the fields
		// from the last one processed remain set.
		if(targetMissionButton.iD == 110)
		{
			LM.PlaySingleShot(LM.mapLevelData.weaponOpened);
			LM.popupContainer.messagePopup.message.text = Localization.Get(LTypes.SURVIVAL_OPENED);
			LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.SURVIVAL_OPEN;
			LM.popupContainer.messagePopup.sprite.spriteName = LTypes.SURVIVAL_SPRITE;
			LM.popupContainer.messagePopup.show = true;
		}
		
		// Re-enables mission clicks after every unlock has been handled.
		LM.isMapBusy = false;
	}

	public void MoveGameobjectToPosition(GameObject go, Vector3 newPos, float time, float delay = 0f)
	{
		Vector3 startPos = go.transform.localPosition;		
		// SmoothMove calls OnFinishedMovingObject with the moved object when it ends.
		StartCoroutine(go.transform.SmoothMove(startPos, newPos, time, delay, OnFinishedMovingObject));
	}
	
	IEnumerator MovePointer (Vector3 camPos)
	{
		Transform oldButton;
		Vector3 moveToPos;

		// The sound and motion start one second after the map is built.
		yield return new WaitForSeconds(1f);

		myPointer.GetComponent<AudioSource>().loop = true;
		myPointer.GetComponent<AudioSource>().Play();
		LeanTween.moveLocal(uiCamera.gameObject, camPos, 2).setEase(LeanTweenType.easeInOutCubic).setOnComplete(OnFinishedMove);

		oldButton = myPointer.transform.parent;
		myPointer.transform.parent = transform;
		// The pointer is moved into this object's space at its old button's local position, so the
		// slide starts where it was drawn.
		myPointer.transform.localPosition = oldButton.localPosition + new Vector3(0, 33, 0);
		moveToPos = targetMissionButton.transform.localPosition + new Vector3(0, 33, 0);

		// Adds one more second of delay, then takes one second to travel to the target.
		MoveGameobjectToPosition(myPointer.gameObject, moveToPos, 1f, 1f);
	}
	
	public void SetMissionButtonSprite(MissionButton mission)
	{
		// Every reached mission gets the filled hexagon. Size and colour depend on the id and play
		// mode.
		mission.buttonSprite.spriteName = "hexagon_filled";
		switch(mission.iD)
		{
		// These listed ids are drawn largest (70×77) and red, whatever their play mode.
		case 50:
		case 100:
		case 150:
		case 210:
		case 250:
		case 260:
			mission.buttonSprite.SetDimensions(70, 77);
			mission.buttonSprite.color = Color.red;
			break;
		default:
			// Play mode is tested before the multiple-of-10 rule. For example, a time-limited
			// mission 30 turns green, not magenta.
			if(mission.playMode == MainGameSystem.PlayMode.MOVE_LIMIT || mission.playMode == MainGameSystem.PlayMode.TIME_LIMIT)
			{
				mission.buttonSprite.SetDimensions(60, 66);
				mission.buttonSprite.color = Color.green;
			}
			else if(mission.iD % 10 == 0)
			{
				mission.buttonSprite.SetDimensions(60, 66);
				mission.buttonSprite.color = Color.magenta;
			}
			else
			{
				// Mission 1 is tinted red but keeps the smallest 50×55 size.
				if(mission.iD == 1)
					mission.buttonSprite.color = Color.red;
				mission.buttonSprite.SetDimensions(50, 55);
			}
			break;
		}
	}
}
