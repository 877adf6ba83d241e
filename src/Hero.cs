/*
 * Drives one hero in a Unity scene: it reads the hero's saved rank, health, experience and weapons
 * from encrypted prefs, fills the UI, and plays Spine animations and sounds on request. Start only
 * hooks the Spine start, end and event callbacks, which pass track entries on to the Started,
 * Finish and EventDone delegates. Hero data loads later, from Update: once another component sets
 * startInit, InitializeHeroParameters runs, and isInit then stops it from running again. Within
 * that load, weapon names pick the attack values, the animation names from SetCurrentAttackParams
 * and the skin. Static helpers give health and experience tables by rank and read weapon stats
 * from the WeaponCollection resource.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class Hero : MonoBehaviour
{

	/// <summary>
	/// Cached in Awake, so it is ready before Start or any play method; used for UI elements and
	/// delayed or shared sound playback.
	/// </summary>
	private LevelManager LM;

	/// <summary>
	/// The lowercase name builds every prefs key, avatar sprite name and localization key, e.g.
	/// CRASHGIRL gives "crashgirl_rank"; NONE hits the switch default, so no weapon or animation is
	/// chosen for it.
	/// </summary>
	public enum Name
	{
		BOB,
		HUNTER,
		CRASHGIRL,
		NONE
	};

	private SkeletonAnimation _animation;

	/// <summary>
	/// Spine animation names played on track 0; SetCurrentAttackParams copies one of these into
	/// _currentRangeAttack or _currentMeleeAttack.
	/// </summary>
	public const string BOB_RIFLE_ATTACK = "rifle_attack";
	public const string BOB_SHOTGUN_ATTACK = "shotgun_attack";
	public const string BOB_ASSAULT_ATTACK = "assault_attack";
	public const string HUNTER_BOW_ATTACK = "bow_attack";
	public const string HUNTER_BOW_MELEE_ATTACK = "bow_melee_attack";
	public const string HUNTER_CROSSBOW_ATTACK = "crossbow_attack";
	public const string HUNTER_CROSSBOW_MELEE_ATTACK = "crossbow_melee_attack";
	public const string HUNTER_AUTOCROSSBOW_ATTACK = "autocrossbow_attack";
	public const string CRASHGIRL_THROW_ATTACK = "throw_attack";
	public const string CRASHGIRL_CUT_ATTACK = "cut_attack";
	public const string CRASHGIRL_KATANA_ATTACK = "katana_attack";
	public const string CRASHGIRL_CHAINSAW_ATTACK = "chainsaw_attack";

	/// <summary>
	/// Stored in currentThrowingThing when a throwing weapon is the range weapon.
	/// </summary>
	public const string THROWING_KNIFE = "Knife";
	public const string THROWING_AXE = "Axe";
	public const string THROWING_SHURIKEN = "Shuriken";

	/**
	 * STATIC ANIMATIONS
	 */
	public string IDLE_ANIM;
	/// <summary>
	/// These and IDLE_ANIM are overwritten during loading for HUNTER and CRASHGIRL only; BOB keeps
	/// whatever values the component already holds.
	/// </summary>
	public string HURT_ANIM;
	public string DIE_ANIM;

	public Name _name;
	public int _rank;
	public int _hpRank;
	public float _hp;
	public float _maxhp;
	public float _exp;

	public int queueOrder;//place in the queue to have an attack

	/**
	 * NEW SYSTEM 
	 * POINT-BASED DAMAGE
	 */
	public string _currentRangeAttack;
	public string _currentMeleeAttack;

	/// <summary>
	/// Filled from the "attack" and "crit" weapon parameters; for HUNTER the melee pair is a copy
	/// of the range pair.
	/// </summary>
	public float _meleeAttackPoint;
	public float _rangeAttackPoint;
	public float _meleeAttackCrit;
	public float _rangeAttackCrit;

	public Vector3 posCorrection;
	public string weaponRange;
	public string weaponMelee;
	public int currentExp;
	public bool isInvulnerable;
	public ParticleSystem auraFX;
	public ParticleSystem slapFX;

	public delegate void OnFinished(string type);
	public delegate void OnStarted(string type);
	public delegate void OnEvent(string type, string state);

	public OnFinished Finish;
	public OnStarted Started;
	public OnEvent EventDone;

	/// <summary>
	/// Set true only by the End callback and cleared by Begin, Event and most play methods;
	/// entryPlay plays the emerge animation only while it is true.
	/// </summary>
	private bool overridePlaying = false;

	public bool isDying = false;
	public bool isDead = false;

	public bool setIdle = false;

	public bool isLevelUp = false;

	/// <summary>
	/// Set during loading: 3 when the range attack is the autocrossbow attack, otherwise 1.
	/// </summary>
	public int totalArrows = 3;
	public int arrowsFired = 0;
	public string currentThrowingThing;

	/*
	 * Position of the attack point
	 */
	public Transform _hitPointPos;
	public Transform _shootPointPos;

	/*
	 * STEP OF CURRENT AURA
	 */
	public int auraStep;

	/// <summary>
	/// startInit is the request from outside, isInit marks that loading finished; Update checks
	/// both each frame.
	/// </summary>
	public bool isInit = false;
	public bool startInit = false;

	/// <summary>
	/// Maps each clip to the Time.time of its last start, so isPlaying can estimate from clip
	/// length whether it is still sounding.
	/// </summary>
	private Dictionary<AudioClip, float> audioClips;

	public AudioSource audio;

	public AudioClip hurtAudio;
	public AudioClip dieAudio;
	public AudioClip tombstoneAudio;

	public AudioClip rangeAttackAudio;
	public AudioClip meleeAttackAudio;

	public AudioClip weapon1Sound;
	public AudioClip weapon2Sound;
	public AudioClip weapon3Sound;
	public AudioClip weapon4Sound;
	public AudioClip weapon5Sound;

	void Awake()
	{
		LM = LevelManager.Instance;
	}

	void Start()
	{
		initialize();
	}

	/// <summary>
	/// Subscribes only when _animation is still null, so the listeners are added once; every play
	/// method calls this when _animation is null, so they work even before Start.
	/// </summary>
	void initialize()
	{
		if (_animation == null)
		{
			//find  the animation
			_animation = gameObject.GetComponent<SkeletonAnimation>();

			// Respond to events by registering listener delegates.
			_animation.state.Start += Begin; //anim started
			_animation.state.End += End; //anim ended
			_animation.state.Event += Event;
		}
	}

	/// <summary>
	/// Order matters: the weapon names must be set before SetCurrentAttackParams and ChangeSkin,
	/// and totalArrows reads the attack chosen there.
	/// </summary>
	void InitializeHeroParameters()
	{
		int rangeWeaponRank;
		int meleeWeaponRank;
		int specialRangeFlag;
		int specialMeleeFlag;
		Dictionary<string, float> meleeWeaponParameters;
		Dictionary<string, float> rangeWeaponParameters;
		Dictionary<string, float> heroParameters;

		//INIT SOUND PARAMETERS
		audio.volume = PlayerPrefs.GetFloat("sfx_value", 1.0f);

		//ENABLE HERO IMAGES
		LM.uiElms._UI_PlayerAvatar.spriteName = _name.ToString().ToLower();
		LM.uiElms._UI_PlayerAvatar.enabled = true;
		LM.uiElms._UI_PlayerAvatarBack.spriteName = _name.ToString().ToLower();
		LM.uiElms._UI_PlayerAvatarBack.enabled = true;

		//SETUP HERO NAME
		LM.uiElms._PlayerName.text = Localization.Get(_name.ToString().ToLower());

		// Keys follow "<hero>_<field>", e.g. "hunter_hp_rank"; missing ranks default to 1, missing
		// hp and exp to 0.
		_rank = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_rank", 1);
		_hpRank = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_hp_rank", 1);
		_hp = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_hp", 0);
		_exp = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_exp", 0);

		// Maximum health comes from the health rank, not the hero rank.
		heroParameters = GetHeroHealth(_hpRank, _name);
		_maxhp = heroParameters["maxhp"];

		//INIT PLAYER RANK
		LM.uiElms._heroRankLabel.setNumberTo(_rank, 10, string.Empty, false);

		// One-shot flags: a stored 1 grants the hero's special weapon at rank 5 and is reset to 0
		// right away, so the next load reads the saved weapon again.
		specialRangeFlag = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_levelFinish", 0);
		specialMeleeFlag = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_stats", 0);

		//DETERMINE TYPE OF WEAPON RANGE
		switch (_name)
		{
			case Name.BOB:
				if (specialRangeFlag == 1)
				{
					weaponRange = Weapon.Name.AK74.ToString().ToLower();
					rangeWeaponRank = 5; //special weapon always have 5 rank
					EncryptedPlayerPrefs.SetInt(_name.ToString().ToLower() + "_levelFinish", 0);
				}
				else {
					// The special weapon is never written to "bob_weapon"; the weapon rank key is
					// weapon-named, e.g. "rifle_rank".
					weaponRange = EncryptedPlayerPrefs.GetString("bob_weapon", Weapon.Name.RIFLE.ToString().ToLower());
					rangeWeaponRank = EncryptedPlayerPrefs.GetInt(weaponRange + "_rank", 1);
				}

				rangeWeaponParameters = Hero.GetWeaponParameters(weaponRange, rangeWeaponRank);
				_rangeAttackPoint = rangeWeaponParameters["attack"];
				_rangeAttackCrit = rangeWeaponParameters["crit"];

				// BOB sets no melee weapon here, so the melee branch of SetCurrentAttackParams
				// works from whatever weaponMelee already held.
				SetCurrentAttackParams();
				ChangeSkin(weaponRange);
				break;
			case Name.HUNTER:
				if (specialRangeFlag == 1)
				{
					weaponRange = Weapon.Name.AUTOCROSSBOW.ToString().ToLower();
					rangeWeaponRank = 5; //special weapon always have 5 rank
					EncryptedPlayerPrefs.SetInt(_name.ToString().ToLower() + "_levelFinish", 0);
				}
				else {
					weaponRange = EncryptedPlayerPrefs.GetString("hunter_weapon", Weapon.Name.BOW.ToString().ToLower());
					rangeWeaponRank = EncryptedPlayerPrefs.GetInt(weaponRange + "_rank", 1);
				}

				//hunter uses the same weapon for melee
				weaponMelee = weaponRange;

				rangeWeaponParameters = Hero.GetWeaponParameters(weaponRange, rangeWeaponRank);
				_rangeAttackPoint = rangeWeaponParameters["attack"];
				_rangeAttackCrit = rangeWeaponParameters["crit"];
				// Melee damage and crit mirror the range weapon because the same weapon serves
				// both.
				_meleeAttackPoint = _rangeAttackPoint;
				_meleeAttackCrit = _rangeAttackCrit;

				// Only the two bows use the plain animation set; every crossbow, including the
				// special autocrossbow, uses the autocrossbow set.
				if (weaponRange == Weapon.Name.BOW.ToString().ToLower()
					|| weaponRange == Weapon.Name.ADVANCED_BOW.ToString().ToLower())
				{
					IDLE_ANIM = "idle";
					HURT_ANIM = "hurt";
					DIE_ANIM = "die";
				}
				else {
					IDLE_ANIM = "autocrossbow_idle";
					HURT_ANIM = "autocrossbow_hurt";
					DIE_ANIM = "autocrossbow_die";
				}

				SetCurrentAttackParams();
				ChangeSkin(weaponRange);
				break;
			case Name.CRASHGIRL:
				if (specialRangeFlag == 1)
				{
					weaponRange = Weapon.Name.AXE.ToString().ToLower();
					rangeWeaponRank = 5; //axe always have 5 rank
					EncryptedPlayerPrefs.SetInt(_name.ToString().ToLower() + "_levelFinish", 0);
				}
				else {
					weaponRange = EncryptedPlayerPrefs.GetString("crashgirl_range_weapon", Weapon.Name.KNIFE_RANGE.ToString().ToLower());
					rangeWeaponRank = EncryptedPlayerPrefs.GetInt(weaponRange + "_rank", 1);
				}

				//DETERMINE MELEE WEAPON
				if (specialMeleeFlag == 1)
				{
					weaponMelee = Weapon.Name.KATANA.ToString().ToLower();
					meleeWeaponRank = 5; //katana always have 5 rank
					// Clears the katana flag so it applies to this load only.
					EncryptedPlayerPrefs.SetInt(_name.ToString().ToLower() + "_stats", 0);
				}
				else {
					weaponMelee = EncryptedPlayerPrefs.GetString("crashgirl_melee_weapon", Weapon.Name.KNIFE_MELEE.ToString().ToLower());
					meleeWeaponRank = EncryptedPlayerPrefs.GetInt(weaponMelee + "_rank", 1);
				}

				rangeWeaponParameters = Hero.GetWeaponParameters(weaponRange, rangeWeaponRank);
				meleeWeaponParameters = Hero.GetWeaponParameters(weaponMelee, meleeWeaponRank);

				_rangeAttackPoint = rangeWeaponParameters["attack"];
				_rangeAttackCrit = rangeWeaponParameters["crit"];
				_meleeAttackPoint = meleeWeaponParameters["attack"];
				_meleeAttackCrit = meleeWeaponParameters["crit"];

				IDLE_ANIM = "adv_knife_idle";
				HURT_ANIM = "adv_knife_hurt";
				DIE_ANIM = "adv_knife_die";

				SetCurrentAttackParams();
				// The skin follows the range weapon even when the melee weapon differs.
				ChangeSkin(weaponRange);
				break;
			default:
				break;
		}

		// Hunter with an autocrossbow gets 3 arrows per attack; every other attack fires one.
		if (_currentRangeAttack == HUNTER_AUTOCROSSBOW_ATTACK)
		{
			totalArrows = 3;
		}
		else {
			totalArrows = 1;
		}

		entryPlay();

		isInit = true;

	}

	/// <summary>
	/// Whether the map counts the hero unlocked ("<hero>Unlocked"); only unlocked heroes fight.
	/// </summary>
	public static bool IsUnlocked(Name hero)
	{
		return EncryptedPlayerPrefs.GetInt(hero.ToString().ToLower() + "Unlocked", 0) > 0;
	}

	/// <summary>
	/// Health grows 60 per rank above 1, and the two prices 200 and 100 per rank; e.g. BOB rank 3:
	/// hp 500 to 560 to 620, price 0 to 200 to 400, bonusHP 100 to 200 to 300.
	/// </summary>
	public static Dictionary<string, float> GetHeroHealth(int rank, Name hero)
	{
		Dictionary<string, float> heroParameters = new Dictionary<string, float>();

		float hp = 500.0f;
		float hpStep = 60.0f;

		float bonusDamage = 0.0f;
		float bonusDamageStep = 200.0f;

		float bonusHp = 100.0f;
		float bonusHpStep = 100.0f;

		int i;

		switch (hero)
		{
			case Name.HUNTER:
				hp = 1000.0f;
				break;
			case Name.CRASHGIRL:
				hp = 600.0f;
				break;
		}

		if (rank == 1)
		{
			heroParameters["maxhp"] = hp;
			heroParameters["price"] = bonusDamage;
			heroParameters["bonusHP"] = bonusHp;
			// The same values under the names the hero screens read: the maximum hp, and the gold
			// price of a full hp restore.
			heroParameters["hp"] = hp;
			heroParameters["health"] = hp;
			heroParameters["restore_price"] = bonusHp;
			heroParameters["hpRestorePrice"] = bonusHp;
			return heroParameters;
		}

		// A rank of 0, negative or above 50 never breaks out, so it gets the rank-50 values, e.g.
		// BOB hp 500 + 49 × 60 = 3440.
		for (i = 2; i <= 50; i++)
		{
			hp += hpStep;
			bonusDamage += bonusDamageStep;
			bonusHp += bonusHpStep;

			if (rank == i)
			{
				break;
			}
		}

		heroParameters["maxhp"] = hp;
		heroParameters["price"] = bonusDamage;
		heroParameters["bonusHP"] = bonusHp;
		heroParameters["hp"] = hp;
		heroParameters["health"] = hp;
		heroParameters["restore_price"] = bonusHp;
		heroParameters["hpRestorePrice"] = bonusHp;
		return heroParameters;
	}

	/// <summary>
	/// Returns the total experience needed to reach a rank: 0 for ranks 0 and 1, 220 for rank 2,
	/// then each step is round(previous × 1.08) + 250, e.g. rank 3 = 238 + 250 = 488 and rank 4 =
	/// 527 + 250 = 777.
	/// </summary>
	public static float GetExperienceByRank(int rank)
	{
		float exp = 220.0f;
		float prevExp = exp;
		int i;

		if (rank == 0)
		{
			return 0.0f;
		}

		if (rank == 1)
		{
			return 0.0f;
		}

		if (rank == 2)
		{
			return 220.0f;
		}

		for (i = 3; i <= 50; i++)
		{
			exp = Mathf.Round(prevExp * 1.08f) + 250.0f;
			prevExp = exp;

			if (i == rank)
			{
				return exp;
			}
		}

		// Negative ranks and ranks above 50 fall through to 0.
		return 0.0f;
	}

	/// <summary>
	/// Inverse of GetExperienceByRank: it walks the same thresholds and returns the rank whose band
	/// holds exp, e.g. 500 lies in [488, 777), so rank 3; anything from the rank-50 threshold up
	/// gives 50.
	/// </summary>
	public static int GetRankByExperience(float exp)
	{
		float threshold = 220.0f;
		float prevExp = threshold;
		int rank;

		if (exp < threshold)
		{
			return 1;
		}

		for (rank = 3; rank <= 50; rank++)
		{
			threshold = Mathf.Round(prevExp * 1.08f) + 250.0f;

			if (exp >= prevExp && exp < threshold)
			{
				return rank - 1;
			}

			prevExp = threshold;
		}

		return 50;
	}

	/// <summary>
	/// Rank 0 is treated as rank 1; the same stats are stored under two sets of keys for the
	/// screens that read them.
	/// </summary>
	public static Dictionary<string, float> GetWeaponParameters(string weapon, int rank)
	{

		Dictionary<string, float> weaponParameters = new Dictionary<string, float>();

		if (rank == 0)
		{
			rank = 1;
		}

		// Loads and parses the whole collection on each call.
		TextAsset collectionText = Resources.Load<TextAsset>("WeaponCollection");
		WeaponCollection col = WeaponCollection.LoadFromText(collectionText.text);

		// Weapon names are stored lowercase, so upper-casing recovers the collection's name, e.g.
		// "knife_range" to "KNIFE_RANGE".
		WeaponCollection.WeaponContainer cont = col.GetWeaponByName(weapon.ToUpper());

		WeaponCollection.Rank r = cont.GetRankById(rank);

		weaponParameters["attack"] = r.Damage;
		weaponParameters["crit"] = r.Crit;
		weaponParameters["price"] = r.Price;
		weaponParameters["earlyaccess"] = r.EarlyAccess;
		weaponParameters["openatmission"] = r.OpenAtMission;
		// The same values under the names the hero screens read: the upgrade and early access
		// prices, and the mission that opens the rank, compared with the mission reached.
		weaponParameters["damage"] = r.Damage;
		weaponParameters["critChance"] = r.Crit;
		weaponParameters["points"] = r.Price;
		weaponParameters["commandPoints"] = r.EarlyAccess;
		weaponParameters["price_gold"] = r.EarlyAccess;
		weaponParameters["playerLevel"] = r.OpenAtMission;
		weaponParameters["recovered"] = r.OpenAtMission;

		return weaponParameters;

	}

	/// <summary>
	/// Maps the range weapon to an attack animation and one of five sound slots; an unmatched name
	/// leaves the previous attack, sound and thrown object in place.
	/// </summary>
	void SetCurrentAttackParams()
	{
		if ( // BOB
			   weaponRange == Weapon.Name.RIFLE.ToString().ToLower()
		)
		{
			_currentRangeAttack = BOB_RIFLE_ATTACK;
			rangeAttackAudio = weapon1Sound;
		}
		else if (weaponRange == Weapon.Name.MOSSBERG.ToString().ToLower())
		{
			_currentRangeAttack = BOB_SHOTGUN_ATTACK;
			rangeAttackAudio = weapon2Sound;
		}
		else if (weaponRange == Weapon.Name.SHOTGUN.ToString().ToLower())
		{
			// Shares the shotgun animation with MOSSBERG; only the sound slot differs.
			_currentRangeAttack = BOB_SHOTGUN_ATTACK;
			rangeAttackAudio = weapon3Sound;
		}
		else if (weaponRange == Weapon.Name.M16.ToString().ToLower())
		{
			_currentRangeAttack = BOB_ASSAULT_ATTACK;
			rangeAttackAudio = weapon4Sound;
		}
		else if (weaponRange == Weapon.Name.AK74.ToString().ToLower())
		{
			_currentRangeAttack = BOB_ASSAULT_ATTACK;
			rangeAttackAudio = weapon5Sound;
		}
		else if ( //HUNTER
				   weaponRange == Weapon.Name.BOW.ToString().ToLower()
		)
		{
			_currentRangeAttack = HUNTER_BOW_ATTACK;
			rangeAttackAudio = weapon1Sound;
		}
		else if (weaponRange == Weapon.Name.ADVANCED_BOW.ToString().ToLower())
		{
			_currentRangeAttack = HUNTER_BOW_ATTACK;
			rangeAttackAudio = weapon2Sound;
		}
		else if (weaponRange == Weapon.Name.CROSSBOW.ToString().ToLower())
		{
			_currentRangeAttack = HUNTER_CROSSBOW_ATTACK;
			rangeAttackAudio = weapon3Sound;
		}
		else if (weaponRange == Weapon.Name.ADVANCED_CROSSBOW.ToString().ToLower())
		{
			_currentRangeAttack = HUNTER_CROSSBOW_ATTACK; //adv_crossbow = crossbow
			rangeAttackAudio = weapon4Sound;
		}
		else if (weaponRange == Weapon.Name.AUTOCROSSBOW.ToString().ToLower())
		{
			_currentRangeAttack = HUNTER_AUTOCROSSBOW_ATTACK;
			rangeAttackAudio = weapon5Sound;
		}
		else if (weaponRange == Weapon.Name.KNIFE_RANGE.ToString().ToLower())
		{
			//for crashgirl
			_currentRangeAttack = CRASHGIRL_THROW_ATTACK;
			rangeAttackAudio = weapon1Sound;
			currentThrowingThing = THROWING_KNIFE;
		}
		else if (weaponRange == Weapon.Name.SHURIKEN.ToString().ToLower())
		{
			//for crashgirl
			_currentRangeAttack = CRASHGIRL_THROW_ATTACK;
			rangeAttackAudio = weapon1Sound;
			currentThrowingThing = THROWING_SHURIKEN;
		}
		else if (weaponRange == Weapon.Name.AXE.ToString().ToLower())
		{
			//for crashgirl
			_currentRangeAttack = CRASHGIRL_THROW_ATTACK;
			rangeAttackAudio = weapon1Sound;
			currentThrowingThing = THROWING_AXE;
		}

		// A null melee weapon skips melee setup; an unmatched one keeps the previous melee attack
		// and sound.
		if (weaponMelee != null)
		{
			if (weaponMelee == Weapon.Name.BOW.ToString().ToLower()
				|| weaponMelee == Weapon.Name.ADVANCED_BOW.ToString().ToLower())
			{
				_currentMeleeAttack = HUNTER_BOW_MELEE_ATTACK;
				meleeAttackAudio = weapon2Sound;
			}
			else if (weaponMelee == Weapon.Name.CROSSBOW.ToString().ToLower()
				|| weaponMelee == Weapon.Name.ADVANCED_CROSSBOW.ToString().ToLower()
				|| weaponMelee == Weapon.Name.AUTOCROSSBOW.ToString().ToLower())
			{
				_currentMeleeAttack = HUNTER_CROSSBOW_MELEE_ATTACK;
				meleeAttackAudio = weapon2Sound;
			}
			else if (weaponMelee == Weapon.Name.KNIFE_MELEE.ToString().ToLower())
			{
				//for crashgirl
				_currentMeleeAttack = CRASHGIRL_CUT_ATTACK;
				meleeAttackAudio = weapon2Sound;
			}
			else if (weaponMelee == Weapon.Name.CHAINSAW.ToString().ToLower())
			{
				_currentMeleeAttack = CRASHGIRL_CHAINSAW_ATTACK;
				meleeAttackAudio = weapon3Sound;
			}
			else if (weaponMelee == Weapon.Name.KATANA.ToString().ToLower())
			{
				_currentMeleeAttack = CRASHGIRL_KATANA_ATTACK;
				meleeAttackAudio = weapon5Sound;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Retries loading every frame once requested, until InitializeHeroParameters sets isInit.
		if (startInit)
		{
			if (!isInit)
			{
				InitializeHeroParameters();
			}
		}
	}

	/// <summary>
	/// Each callback passes on the string form of the current entry on the track that fired.
	/// </summary>
	public void Begin(Spine.AnimationState state, int trackIndex)
	{
		overridePlaying = false;
		Started(state.GetCurrent(trackIndex).ToString());
	}

	/// <summary>
	/// Only this callback sets overridePlaying, which lets the next entryPlay start the emerge
	/// animation.
	/// </summary>
	public void End(Spine.AnimationState state, int trackIndex)
	{
		overridePlaying = true;
		Finish(state.GetCurrent(trackIndex).ToString());
	}

	public void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		overridePlaying = false;
		EventDone(e.ToString(), state.GetCurrent(trackIndex).ToString());
	}

	/// <summary>
	/// Stops the hit particles before looping the idle animation.
	/// </summary>
	public void idlePlay()
	{
		if (_animation == null)
		{
			initialize();
		}

		if (slapFX.isPlaying)
		{
			slapFX.Stop();
		}

		_animation.state.SetAnimation(0, IDLE_ANIM, true);
		overridePlaying = false;
	}

	//Hero emerge from tombstone
	public void entryPlay()
	{
		if (_animation == null)
		{
			initialize();
		}

		// Plays only if the last callback was End with no play call since; the first call during
		// loading does nothing unless an End has already arrived.
		if (overridePlaying)
		{
			_animation.state.SetAnimation(0, "show", false);
			_animation.state.AddAnimation(0, IDLE_ANIM, true, 0f);
		}

	}
	//HERO GO TO TOMBSTONE
	public void hidePlay()
	{
		// Replaces whatever plays on track 0; nothing is queued after it, so the hide pose holds.
		if (_animation != null)
		{
			_animation.state.SetAnimation(0, "hide", false);
		}
		else
		{
			initialize();
			_animation.state.SetAnimation(0, "hide", false);
		}
	}

	public void rangeAttackPlay()
	{
		if (_animation != null)
		{
			// The attack plays once and the looping idle is queued to follow it.
			_animation.state.SetAnimation(0, _currentRangeAttack, false);
			_animation.state.AddAnimation(0, IDLE_ANIM, true, 0f);
			overridePlaying = false;
		}
		else
		{
			initialize();
			_animation.state.SetAnimation(0, _currentRangeAttack, false);
			_animation.state.AddAnimation(0, IDLE_ANIM, true, 0f);
			overridePlaying = false;
		}
	}

	/*
	 * Only for the hero has been attacked by the monster
	 */
	public void meleeAttackPlay()
	{
		if (_animation != null)
		{
			// Same sequence as rangeAttackPlay with the melee animation.
			_animation.state.SetAnimation(0, _currentMeleeAttack, false);
			_animation.state.AddAnimation(0, IDLE_ANIM, true, 0f);
			overridePlaying = false;
		}
		else
		{
			initialize();
			_animation.state.SetAnimation(0, _currentMeleeAttack, false);
			_animation.state.AddAnimation(0, IDLE_ANIM, true, 0f);
			overridePlaying = false;
		}
	}

	public void attackedPlay(bool thenIdle = false)
	{
		if (_animation == null)
		{
			initialize();
		}

		// The hurt sound plays 0.1 s late through LevelManager, and only while hp is above 0.
		if (_hp > 0)
		{
			StartCoroutine(LM.PlaySingleShotDelayed(hurtAudio, 0.1f));
		}

		// With thenIdle the hurt plays once, idle follows and the particles stop after 0.3 s;
		// without it the hurt loops and the particles keep playing until idlePlay, diePlay or
		// StopBloodEffect stops them.
		if (thenIdle)
		{
			_animation.state.SetAnimation(0, HURT_ANIM, false);
			_animation.state.AddAnimation(0, IDLE_ANIM, true, 0f);
			StartCoroutine(StopBloodEffect(0.3f));
		}
		else
		{
			_animation.state.SetAnimation(0, HURT_ANIM, true);
		}

		slapFX.Play();
	}

	public void diePlay()
	{
		if (_animation == null)
		{
			initialize();
		}

		// Unlike the hurt sound, this plays through LevelManager at once, whatever the hp.
		LM.PlaySingleShot(dieAudio);

		if (slapFX.isPlaying)
		{
			slapFX.Stop();
		}

		_animation.state.SetAnimation(0, DIE_ANIM, false);
		overridePlaying = false;
	}

	public void ChangeSkin(string skin)
	{
		if (_animation == null)
		{
			initialize();
		}

		// Clearing the skin first makes SetSkin attach the new skin's attachments as from no skin,
		// rather than swapping only the slots the old skin used.
		_animation.skeleton.Skin = null;
		_animation.skeleton.SetSkin(skin);
	}

	public void FlipSkeleton(bool hor, bool ver)
	{
		if (_animation != null)
		{
			_animation.skeleton.FlipX = hor;
			_animation.skeleton.FlipY = ver;
		}
		else
		{
			initialize();
			_animation.skeleton.FlipX = hor;
			_animation.skeleton.FlipY = ver;
		}
	}

	public void SetAnimationSpeed(float speed)
	{
		if (_animation != null)
		{
			// Scales Spine playback time, e.g. 2 plays twice as fast.
			_animation.timeScale = speed;
		}
		else
		{
			initialize();
			_animation.timeScale = speed;
		}
	}

	public string GetCurrentAnimation()
	{
		// Reads track 0, the only track the play methods use.
		return _animation.state.GetCurrent(0).ToString();
	}

	/*
	 * SOUND CONTROLS 
	 */

	/**
	 * PLAY SINGLE SHOT AUDIO
	 */
	public void PlaySingleShot(AudioClip clip)
	{
		// Records the start time before playing so isPlaying can track this clip.
		if (audioClips == null)
		{
			audioClips = new Dictionary<AudioClip, float>();
		}
		if (!audioClips.ContainsKey(clip))
		{
			audioClips.Add(clip, 0);
		}


		audioClips[clip] = Time.time;
		audio.PlayOneShot(clip);
	}

	public IEnumerator PlaySingleShotDelayed(AudioClip clip, float delay = 0)
	{
		if (audioClips == null)
		{
			audioClips = new Dictionary<AudioClip, float>();
		}
		if (!audioClips.ContainsKey(clip))
		{
			audioClips.Add(clip, 0);
		}

		// The entry is made before the wait, so during the delay isPlaying judges from the
		// previous start, or from 0 for a new clip.
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		audioClips[clip] = Time.time;
		audio.PlayOneShot(clip);
	}

	public bool isPlaying(AudioClip clip)
	{
		if ((audioClips == null) || (!audioClips.ContainsKey(clip)))
		{
			return false;
		}
		else {
			// E.g. a 1.5 s clip started at 10.0 counts as playing at 11.2 and as finished from
			// 11.5 on.
			if (Time.time - audioClips[clip] >= clip.length)
			{
				return false;
			}
			else {
				return true;
			}
		}
	}

	//BLOOD EFFECT
	public IEnumerator StopBloodEffect(float delay = 0.7f)
	{
		// Waits 0.7 s by default before stopping the hit particles.
		yield return new WaitForSeconds(delay);
		slapFX.Stop();
	}

}
