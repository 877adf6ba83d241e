/*
 * Drives one power-strike button, and the GameObject's name decides which strike it is. Once the
 * bus reports startInit, Update runs InitPowerStrikes a single time. That call checks the unlock
 * chain, loads the saved rank and auto flag, and writes the rank's stats into the bus. When
 * currentPower reaches maxPower, the button enables its collider and starts pulsing. A click
 * during GAME_PLAYING while the bus is idle empties the charge, switches to GAME_BUS_ANIMATING and
 * slides the bus toward the hero spawn point, then BusMovingFinished names the attack and starts
 * it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PowerStrike : MonoBehaviour
{
	
	public enum Power
	{
		NONE = 0,
		GREEN = 1,
		RED = 2,
		ORANGE = 3,
		BLUE = 4,
		PURPLE = 5,
	}

	/// <summary>
	/// ToString of each member, such as "MINIGUN", is the key passed to GetPowerStrikeByName; no
	/// strike name maps to NONE here.
	/// </summary>
	public enum Name
	{
		MINIGUN = 0,
		FLAMETHROWER = 1,
		ICETHROWER = 2,
		LAUNCHER = 3,
		MEDKIT = 4,
		NONE = 5,
	}

	/// <summary>
	/// These must equal the GameObject name, which selects the strike in every name switch; a name
	/// matching none leaves the button unavailable.
	/// </summary>
	public const string MINIGUN_STRIKE  = "MinigunStrike";
	public const string MEDKIT_STRIKE  = "MedkitStrike";
	public const string FIRE_STRIKE  = "FireStrike";
	public const string ICE_STRIKE  = "IceStrike";
	public const string LAUNCHER_STRIKE  = "LauncherStrike";

	MainGameSystem mgs = null;
	LevelManager LM = null;

	/// <summary>
	/// Update clamps this to maxPower, and only an exact match with maxPower arms the button.
	/// </summary>
	public float currentPower = 0f;
	public float maxPower = 8f;

	/// <summary>
	/// Stays false until InitPowerStrikes finds the strike unlocked; while false, Update skips all
	/// charge handling.
	/// </summary>
	public bool available = false;

    public UISprite bar;
    public UISprite emptyBar = null;
    public UILabel rank = null;

	/// <summary>
	/// Starts false and is cleared again by the auto flag, so the first full charge after init is
	/// silent and later ones play powerupReady.
	/// </summary>
	bool playSound = false;
	/// <summary>
	/// Guards the ready block so the sound and tween start once per charge; OnButtonClick clears
	/// it.
	/// </summary>
	bool isBlinking = false;
	/// <summary>
	/// Set on every path through InitPowerStrikes so that it runs only once.
	/// </summary>
	bool init = false;

	void Start()
	{
		mgs = FindObjectOfType<MainGameSystem>();
		LM = LevelManager.Instance;
    }

	void Update()
	{
        // Initialization waits for startInit because InitPowerStrikes reads lastPowerStrike and
        // writes stats into the bus.
        if (mgs != null && mgs._bus != null && mgs._bus.startInit && !init)
        {
            InitPowerStrikes();
        }

        if (!available)
        {
            return;
        }

        if (currentPower > maxPower)
        {
            currentPower = maxPower;
        }

        // Exact float equality works here because the clamp above turns any overshoot into
        // maxPower.
        if (currentPower == maxPower && !isBlinking)
        {
            if (playSound)
            {
                LM.PlaySingleShot(LM.levelData.powerupReady);
            }

            Transform showImg = transform.Search("sprite_power_showing");
            showImg.GetComponent<UISprite>().fillAmount = 1f;
            GetComponent<Collider>().enabled = true;
            // Ping-pong scaling between 1 and 1.1 loops until OnButtonClick cancels it.
            LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
            isBlinking = true;
            playSound = true;
        }
	}

	public void OnButtonClick()
	{
		// Clicks outside GAME_PLAYING or while the bus is busy are ignored, so a strike cannot
		// start twice.
		if (mgs._gameState != MainGameSystem.GameState.GAME_PLAYING)
		{
			return;
		}

		if (mgs._bus.isBusy)
		{
			return;
		}

        mgs._bus.SetAnimationSpeed(1f);
        LM.PlaySingleShot(LM.levelData.powerupActivate);
        mgs._bus.audio.clip = mgs._bus.engineIdle;
        mgs._bus.audio.loop = true;
        mgs._bus.audio.Play();

        // The looping tween is cancelled and the scale restored first, otherwise the pulse would
        // keep rescaling the idle button.
        LeanTween.cancel(gameObject);
        transform.localScale = new Vector3(1f, 1f, 1f);
        isBlinking = false;
        GetComponent<Collider>().enabled = false;
        Transform fillImg = transform.Search("sprite_power_showing");
        fillImg.GetComponent<UISprite>().fillAmount = 0f;
        currentPower = 0f;

		// Leaving GAME_PLAYING makes further clicks on any strike return at the first check.
		mgs._gameState = MainGameSystem.GameState.GAME_BUS_ANIMATING;

        Vector3 startPosition, endPosition;
        startPosition = mgs._bus.transform.localPosition;
        // Bus target is a fixed offset from the hero spawn point; a spawn point at (0,0,0) gives
        // (-220,-72,-3).
        endPosition = LM.uiElms._heroSpawnPoint.localPosition + new Vector3(-220f, -72f, -3f);
		   
		// SmoothMove calls BusMovingFinished when the 0.5 second move ends; isBusy blocks clicks
		// meanwhile.
		StartCoroutine(mgs._bus.transform.SmoothMove(startPosition, endPosition, 0.5f, 0f, BusMovingFinished));
		mgs._bus.isBusy = true;
    }

	/// <summary>
	/// Maps the GameObject name to the attack string the bus reads, then starts it; an unknown name
	/// leaves _currenAttack unchanged before powerUsePlay runs.
	/// </summary>
	void BusMovingFinished(GameObject go)
	{
        switch (name)
        {
            case MINIGUN_STRIKE:
                mgs._bus._currenAttack = "Minigun";
                break;
            case MEDKIT_STRIKE:
                mgs._bus._currenAttack = "Medkit";
                break;
            case FIRE_STRIKE:
                mgs._bus._currenAttack = "Flamethrower";
                break;
            case ICE_STRIKE:
                mgs._bus._currenAttack = "Icethrower";
                break;
            case LAUNCHER_STRIKE:
                mgs._bus._currenAttack = "Launcher";
                break;
        }

        mgs._bus.powerUsePlay();

	}

	/// <summary>
	/// Chooses the strike from the GameObject name and decides its lock state from lastPowerStrike.
	/// For an unlocked strike it also applies the saved rank and the auto flag.
	/// </summary>
	void InitPowerStrikes()
	{
        PowerStrike.Name strikeName;
        string rankKey;
        string autoKey;
        bool unlocked;
        string lastPowerStrike;

        switch (name)
        {
            case MINIGUN_STRIKE:
                strikeName = PowerStrike.Name.MINIGUN;
                rankKey = Config.PS_MINIGUN_RANK;
                autoKey = Config.PS_MINIGUN_AUTO;
                unlocked = true;
                break;
            case MEDKIT_STRIKE:
                strikeName = PowerStrike.Name.MEDKIT;
                rankKey = Config.PS_MEDKIT_RANK;
                autoKey = Config.PS_MEDKIT_AUTO;
                lastPowerStrike = mgs._bus.lastPowerStrike;
                // Unlocks follow a fixed chain: Minigun with Medkit, Flamethrower, Icethrower,
                // Launcher. A strike unlocks when the last unlocked one is itself or any later
                // one. For example, "Icethrower" unlocks Medkit, Fire and Ice, but not Launcher.
                unlocked = lastPowerStrike == "Minigun" || lastPowerStrike == "Flamethrower"
                    || lastPowerStrike == "Icethrower" || lastPowerStrike == "Launcher";
                break;
            case FIRE_STRIKE:
                strikeName = PowerStrike.Name.FLAMETHROWER;
                rankKey = Config.PS_FLAMETHROWER_RANK;
                autoKey = Config.PS_FLAMETHROWER_AUTO;
                lastPowerStrike = mgs._bus.lastPowerStrike;
                unlocked = lastPowerStrike == "Flamethrower" || lastPowerStrike == "Icethrower"
                    || lastPowerStrike == "Launcher";
                break;
            case ICE_STRIKE:
                strikeName = PowerStrike.Name.ICETHROWER;
                rankKey = Config.PS_ICETHROWER_RANK;
                autoKey = Config.PS_ICETHROWER_AUTO;
                lastPowerStrike = mgs._bus.lastPowerStrike;
                unlocked = lastPowerStrike == "Icethrower" || lastPowerStrike == "Launcher";
                break;
            case LAUNCHER_STRIKE:
                strikeName = PowerStrike.Name.LAUNCHER;
                rankKey = Config.PS_LAUNCHER_RANK;
                autoKey = Config.PS_LAUNCHER_AUTO;
                unlocked = mgs._bus.lastPowerStrike == "Launcher";
                break;
            default:
                init = true;
                return;
        }

        // Locked strikes get an empty bar and a disabled collider, and they stay unavailable.
        if (!unlocked)
        {
            bar.fillAmount = 0f;
            GetComponent<Collider>().enabled = false;
            emptyBar.spriteName = "damageBar_Inverted_white_full";
            init = true;
            return;
        }

        // Both reads default to 0 when nothing is saved, so a new player starts at rank 0 with no
        // auto charge.
        int rankId = EncryptedPlayerPrefs.GetInt(rankKey, 0);
        bool autoPower = EncryptedPlayerPrefs.GetInt(autoKey, 0) == 1;

        // Lookup uses the enum's text, so Name.ICETHROWER becomes "ICETHROWER".
        PowerStrikeCollection.Rank powerRank = LM.psCollection.GetPowerStrikeByName(strikeName.ToString()).GetRankById(rankId);

        switch (strikeName)
        {
            case PowerStrike.Name.MINIGUN:
                mgs._bus._minigunAttackPoint = powerRank.Damage;
                break;
            case PowerStrike.Name.MEDKIT:
                mgs._bus._medkitHealPoint = powerRank.HealthRestore;
                // Invulnerability is allowed only when the rank's field is exactly "on".
                mgs._bus.invulnarablityAllow = powerRank.Invulnarable == "on";
                break;
            case PowerStrike.Name.FLAMETHROWER:
                mgs._bus._flamethrowerAttackPoint = powerRank.Damage;
                break;
            case PowerStrike.Name.ICETHROWER:
                mgs._bus._icethrowerAttackPoint = powerRank.Damage;
                mgs._bus.freezeMoves = powerRank.Moves;
                break;
            case PowerStrike.Name.LAUNCHER:
                mgs._bus._launcherAttackPoint = powerRank.Damage;
                break;
        }

        rank.text = rankId.ToString();

        // Minigun's rank label keeps its parent's current active state; every other unlocked
        // strike shows it.
        if (strikeName != PowerStrike.Name.MINIGUN)
        {
            rank.transform.parent.gameObject.SetActive(true);
        }

        // Auto flag is one-shot: it starts the level fully charged, is reset to 0 and silences the
        // ready sound.
        if (autoPower)
        {
            currentPower = maxPower;
            EncryptedPlayerPrefs.SetInt(autoKey, 0);
            playSound = false;
        }

        available = true;

		init = true;
	}

}
