/*
 * Runs one enemy in a level: its stats, Spine skeleton animations, sounds and the level UI for its
 * block meter and power icon. Start resolves the LevelManager singleton and hooks Spine's start,
 * end and event callbacks, which forward the animation names to the Finish, Started and EventDone
 * delegates. Stats are loaded lazily from Update once a caller sets startInit (using enemy) or
 * startSpecialInit (using specialEnemy and monsterRankSurvival). Each loader runs once, guarded by
 * isInit or isSpecialInit. The play methods share the overridePlaying flag, and sound calls stamp
 * each clip's start time so isPlaying can keep hurt sounds from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class Monster : MonoBehaviour {
	
	LevelManager LM;

	private void Start()
	{
		// Setting sharedMaterial changes the material asset itself, so every renderer sharing it
		// gets this shader too; the unfreeze path in isFrozen restores the same shader.
		GetComponent<Renderer>().sharedMaterial.shader = Shader.Find ("Unlit/Transparent Colored");
		initialize ();
	}
	/// <summary>
	/// Cached by initialize; every play method calls initialize when this is null, so they work
	/// even if called before Start.
	/// </summary>
	SkeletonAnimation _animation;

	public Name _name;
	public int _rank;
	public int _turn;
    public int _maxturn;
	
    public float _hp;
    public float _maxhp;
	public float _lasthp;
	public float _meleeAtackPoint;
	public float _rangedAttackPoint;
	public int _totalSteps;
	public int _currentStep;
	public int _meleeDistance;//Yakinlik durumlarinda.
	public MonsterPower _tempPower;
	public MonsterPower _monsterPower;
	public PowerStrike.Power _monsterBlock;
	/// <summary>
	/// Update clamps this to _monsterBlockMax and treats equality as the full state that starts the
	/// meter pulsing.
	/// </summary>
	public float _monsterBlockCurrent;
	public float _monsterBlockMax;
	public int _powerBlocksNum;
	public int queueOrder = 0;
	public string lastHitBy = "";
	public bool shouldDie = false;
	public ParticleSystem slapFX;
	public float walkAnimDur;
	public bool attackAfter = false;

    public enum Name
    {
        BASIC,
        BULLY,
        BURNED,
        BUTCHER,
        COAL_MINER,
        COOK,
        COP,
        DIVER,
        FARMER,
        FISHERMAN,
        FORESTER,
        GAS_WORKER,
        GOVERNER,
        KAMIKAZE,
        LAB_ASSISTANT,
        MARINE,
        PIZZA_BOY,
        PREHISTORIC,
        PROFESSOR,
        SINGER,
        SKELETON,
        SKIER,
        SOLDIER,
        SPITTLE,
        STUDENT,
        WOMAN
    }

    public enum MonsterPower
    {
        NONE,
        DIRTY,
        CHAINED,
        FIXED,
        DAMAGE,
        HEAL
    }

    public enum MonsterType
    {
        BASIC,
        MIDDLE,
        BOSS
    }
    
    public delegate void OnFinished ( string type  ) ;
    public delegate void OnStarted ( string type  ) ;
    public delegate void OnEvent ( string type, string state ) ;

    public OnFinished Finish;
    public OnStarted Started;
    public OnEvent EventDone;

    /// <summary>
    /// Set true only when a Spine track ends, and cleared on begin, on events and by most play
    /// methods; entryPlay does nothing unless it is true.
    /// </summary>
    private bool overridePlaying ;
    private bool isPowerBlinking = false;

    public Transform _hitPointPos;
    public Transform _shootPointPos;

    public bool startInit;
    private bool isInit;

	public bool startSpecialInit;
	private bool isSpecialInit;

    public LevelCollection.Enemy enemy;
    public MonsterCollection.MonsterContainer specialEnemy;

    public int monsterRankSurvival;
    
    //SOUNDS
    public AudioClip hurtAudio;
    public AudioClip dieAudio;
    public AudioClip tombstoneAudio;
    public AudioClip[] talkAudio;
    public AudioClip meleeAttackAudio;
    public AudioClip rangeAttackAudio;
    /// <summary>
    /// Maps each clip to the Time.time of its last recorded play, read by isPlaying.
    /// </summary>
    Dictionary<AudioClip, float> audioClips = new Dictionary<AudioClip, float>();
    public AudioSource audio;
    //END SOUNDS

    bool _isFrozen;

    /// <summary>
    /// Freezing swaps in the level's special shader with a tint, stops the fire particles of BURNED
    /// (its first two child systems) or SPITTLE, and stops slapFX; unfreezing restores the default
    /// shader, restarts those particles and returns to the looping Idle.
    /// </summary>
    public bool isFrozen
    {
        set
        {
            _isFrozen = value;

            if (value)
            {
                base.GetComponent<Renderer>().sharedMaterial.shader = LM.levelData.specialShader;
                base.GetComponent<Renderer>().sharedMaterial.SetColor("_HColor", new Color32(0x00, 0x4b, 0xdf, 0xFF));

                if (_name == Name.BURNED)
                {
                    ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
                    particles[0].Stop();
                    particles[1].Stop();
                }

                if (_name == Name.SPITTLE)
                {
                    ParticleSystem particle = GetComponentInChildren<ParticleSystem>();
                    particle.Stop();
                }

                slapFX.Stop();
            }
            else
            {
                base.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("Unlit/Transparent Colored");

                if (_name == Name.BURNED)
                {
                    ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
                    particles[0].Play();
                    particles[1].Play();
                }

				if (_name == Name.SPITTLE)
				{
					ParticleSystem particle = GetComponentInChildren<ParticleSystem>();
					particle.Play();
				}

				idlePlay();
            }
        }
        get
        {
            return _isFrozen;
        }
    }

    /// <summary>
    /// The init checks repeat every frame until their flag flips, so stats load on the first frame
    /// after a caller sets startInit or startSpecialInit and enemy data is in place.
    /// </summary>
    void Update()
	{
		if(startInit && !isInit)
		{
			InitializeMonsterParameters();
		}

		if(startSpecialInit && !isSpecialInit)
		{
			InitializeSpecialMonsterParameters();
		}

		// Monsters without a block power skip all meter handling below.
		if(_monsterBlock == PowerStrike.Power.NONE) return;
		if(_monsterBlockCurrent > _monsterBlockMax) _monsterBlockCurrent = _monsterBlockMax;
		if(_monsterBlockCurrent == _monsterBlockMax && !isPowerBlinking)
		{
			// Pulses the meter's parent between scale 1 and 1.1 every 0.5 s; isPowerBlinking keeps
			// this from being started again every frame while the meter stays full.
			LeanTween.scale(LM.uiElms._monsterBlock.transform.parent.gameObject , new Vector3(1.1f , 1.1f , 1.1f) , 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
			
			LM.uiElms._monsterBlock.fillAmount = 1;
			
			isPowerBlinking = true;
		}
		
		// Once the value drops below full, the tween is cancelled and scale and fill are reset,
		// since cancelling alone would leave the parent at whatever scale it had reached.
		if(isPowerBlinking && _monsterBlockCurrent < _monsterBlockMax)
		{
			isPowerBlinking = false;
			
			LM.uiElms._monsterBlock.fillAmount = 0;
			
			LeanTween.cancel(LM.uiElms._monsterBlock.transform.parent.gameObject);
			
			LM.uiElms._monsterBlock.transform.parent.localScale = new Vector3(1 , 1 , 1 );
		}
	}
	
	void InitializeMonsterParameters()
	{
		audio.volume = PlayerPrefs.GetFloat ("sfx_value", 1);

		Dictionary<string, float > monsterParameters = GetMonsterParameters(enemy.Rank , enemy.Type );
		// Levels 1 to 3 start the monster at 80% of its HP while _maxhp stays full, e.g. a BASIC
		// rank 1 gets 270 max but starts at 216.
		float startHp = LM.currentLevel > 3 ? monsterParameters["HP"] : monsterParameters["HP"] * 80 / 100;

		_rank = enemy.Rank;
		_hp = startHp; 
        _maxhp = monsterParameters["HP"];

		// In the two limit modes melee is set so high that a single hit is effectively lethal;
		// KAMIKAZE and FISHERMAN otherwise hit ten times the table value.
		if(LM.mgs.playMode == MainGameSystem.PlayMode.TIME_LIMIT || LM.mgs.playMode == MainGameSystem.PlayMode.MOVE_LIMIT) _meleeAtackPoint=999999;
		else if(_name == Name.KAMIKAZE || _name == Name.FISHERMAN) _meleeAtackPoint = monsterParameters["MELEE"]*10;
		else _meleeAtackPoint = monsterParameters["MELEE"];

		// Only these five names take a ranged value; any other monster keeps whatever
		// _rangedAttackPoint it already holds.
		if(_name == Name.BUTCHER || _name == Name.COP || _name == Name.MARINE || _name == Name.PROFESSOR || _name == Name.SPITTLE) _rangedAttackPoint = monsterParameters["RANGED"];

		if(enemy.MonsterBlock != PowerStrike.Power.NONE){

			// Sprite names are built from the lowercased block power name plus a suffix, so each
			// power needs matching atlas sprites.
			LM.uiElms._monsterBlock.spriteName = enemy.MonsterBlock.ToString().ToLower() + "_block";
			Extensions.Search(LM.uiElms._monsterBlock.transform.parent, "Label").GetComponent<UISprite>().spriteName = enemy.MonsterBlock.ToString().ToLower() + "_block_label";
			LM.uiElms._monsterBlock.transform.parent.gameObject.SetActive(true);

			// NONE has no case, so the power icon keeps its previous sprite and width while its
			// parent is still shown.
			switch (enemy.MonsterPower) {
			case MonsterPower.DIRTY:
				LM.uiElms._monsterPower.spriteName = "power_dirty1";
				LM.uiElms._monsterPower.width = 60;
				break;
			case MonsterPower.CHAINED:
				LM.uiElms._monsterPower.spriteName = "power_chained1";
				LM.uiElms._monsterPower.width = 60;
				break;
			case MonsterPower.FIXED:
				LM.uiElms._monsterPower.spriteName = "power_fixed1";
				LM.uiElms._monsterPower.width = 60;
				break;
			case MonsterPower.DAMAGE:
				LM.uiElms._monsterPower.spriteName = "power_damage1";
				LM.uiElms._monsterPower.width = 51;
				break;
			case MonsterPower.HEAL:
				LM.uiElms._monsterPower.spriteName = "power_heal1";
				LM.uiElms._monsterPower.width = 60;
				break;
			}
			LM.uiElms._monsterPower.transform.parent.gameObject.SetActive(true);
			
		}else{
			LM.uiElms._monsterBlock.transform.parent.gameObject.SetActive(false);
			LM.uiElms._monsterPower.transform.parent.gameObject.SetActive(false);
		}

		_monsterPower = enemy.MonsterPower;
		_powerBlocksNum = enemy.PowerBlocksNum;
		
		_monsterBlock = enemy.MonsterBlock;
		_monsterBlockMax = enemy.BlockMaxValue;

		if(_monsterPower == MonsterPower.DAMAGE && enemy.Type != Monster.MonsterType.BOSS)
		{
			MonsterPower[] monsterPowerList = new MonsterPower[4]{MonsterPower.CHAINED , MonsterPower.DIRTY , MonsterPower.HEAL , MonsterPower.NONE};
			_tempPower = monsterPowerList[Random.Range(0, monsterPowerList.Length)];
		}

		// Limit modes use a dedicated skin; ChangeSkin initializes the skeleton if needed.
		if(LM.mgs.playMode == MainGameSystem.PlayMode.TIME_LIMIT || LM.mgs.playMode == MainGameSystem.PlayMode.MOVE_LIMIT) ChangeSkin("LIMIT_MODE_SKIN");

        LM.uiElms._monsterRankLabel.setNumberTo(_rank, 10, string.Empty, false);
		LM.uiElms._UI_MonsterAvatar.spriteName = _name.ToString().ToLower();
		LM.uiElms._UI_MonsterAvatar.enabled = true;
		LM.uiElms._UI_MonsterAvatarBack.spriteName = _name.ToString().ToLower();
		LM.uiElms._UI_MonsterAvatarBack.enabled = true;
		LM.uiElms._MonsterName.text = Localization.Get(_name.ToString().ToLower());

		isInit = true;
	}

	/// <summary>
	/// Same setup as InitializeMonsterParameters, but HP starts full whatever the level, limit
	/// modes do not override melee or skin, and _tempPower is reset to NONE before the optional
	/// random roll.
	/// </summary>
	void InitializeSpecialMonsterParameters()
	{
		audio.volume = PlayerPrefs.GetFloat ("sfx_value", 1);

		Dictionary<string, float > monsterParameters = GetMonsterParameters(monsterRankSurvival , specialEnemy.Type );
		
		_rank = monsterRankSurvival;
		_hp = monsterParameters["HP"];
		_maxhp = monsterParameters["HP"];
		
		_meleeAtackPoint = (_name == Name.KAMIKAZE || _name == Name.FISHERMAN) ? monsterParameters["MELEE"]*10 : monsterParameters["MELEE"];
		
		if(_name == Name.BUTCHER || _name == Name.COP || _name == Name.MARINE || _name == Name.PROFESSOR || _name == Name.SPITTLE)_rangedAttackPoint = monsterParameters["RANGED"];
		
		_monsterPower = specialEnemy.MonsterPower;
		_tempPower = MonsterPower.NONE;
		_powerBlocksNum = specialEnemy.PowerBlocksNum;
		
		_monsterBlock = specialEnemy.MonsterBlock;
		_monsterBlockMax = specialEnemy.BlockMaxValue;
		
		if(_monsterPower == MonsterPower.DAMAGE && specialEnemy.Type != Monster.MonsterType.BOSS){
			MonsterPower[] monsterPowerList = new MonsterPower[4]{MonsterPower.CHAINED , MonsterPower.DIRTY , MonsterPower.HEAL , MonsterPower.NONE};
			_tempPower = monsterPowerList[Random.Range(0, monsterPowerList.Length)];
		}
		
		if(specialEnemy.MonsterBlock != PowerStrike.Power.NONE){
			
			LM.uiElms._monsterBlock.spriteName = specialEnemy.MonsterBlock.ToString().ToLower() + "_block";
			Extensions.Search(LM.uiElms._monsterBlock.transform.parent, "Label").GetComponent<UISprite>().spriteName = specialEnemy.MonsterBlock.ToString().ToLower() + "_block_label";
			LM.uiElms._monsterBlock.transform.parent.gameObject.SetActive(true);

			switch (specialEnemy.MonsterPower) {
			case MonsterPower.DIRTY:
				LM.uiElms._monsterPower.spriteName = "power_dirty1";
				LM.uiElms._monsterPower.width = 60;
				break;
			case MonsterPower.CHAINED:
				LM.uiElms._monsterPower.spriteName = "power_chained1";
				LM.uiElms._monsterPower.width = 60;
				break;
			case MonsterPower.FIXED:
				LM.uiElms._monsterPower.spriteName = "power_fixed1";
				LM.uiElms._monsterPower.width = 60;
				break;
			case MonsterPower.DAMAGE:
				LM.uiElms._monsterPower.spriteName = "power_damage1";
				LM.uiElms._monsterPower.width = 51;
				break;
			case MonsterPower.HEAL:
				LM.uiElms._monsterPower.spriteName = "power_heal1";
				LM.uiElms._monsterPower.width = 60;
				break;
			}
			LM.uiElms._monsterPower.transform.parent.gameObject.SetActive(true);
			
		}else{
			LM.uiElms._monsterBlock.transform.parent.gameObject.SetActive(false);
			LM.uiElms._monsterPower.transform.parent.gameObject.SetActive(false);
		}
		
		LM.uiElms._monsterRankLabel.setNumberTo(_rank, 10, string.Empty, false);
		LM.uiElms._UI_MonsterAvatar.spriteName = _name.ToString().ToLower();
		LM.uiElms._UI_MonsterAvatar.enabled = true;
		LM.uiElms._UI_MonsterAvatarBack.spriteName = _name.ToString().ToLower();
		LM.uiElms._UI_MonsterAvatarBack.enabled = true;
		LM.uiElms._MonsterName.text = Localization.Get(_name.ToString().ToLower());

		isSpecialInit = true;
	}

	/// <summary>
	/// Rank 1 returns the base values for the type; higher ranks add the per-rank increment once
	/// for each rank from 2 up to the requested one. Example: MIDDLE rank 3 gives HP 459+244+244 =
	/// 947 and MELEE 30+7+7 = 44. Only BOSS has nonzero ranged values.
	/// </summary>
	public Dictionary<string, float > GetMonsterParameters (int rank, MonsterType type)
    {
        Dictionary<string, float > monsterParameters = new Dictionary<string, float>();

		float HP = 270;
		float defaultHP = 144;
		float MELEE = 20;
		float defaultMELEE = 6;
        float RANGED = 0;
		float defaultRANGED = 0;

        switch (type)
        {
            case MonsterType.MIDDLE:
				HP = 459;
				defaultHP = 244;
				MELEE = 30;
				defaultMELEE = 7;
                break;
            case MonsterType.BOSS:
				HP = 567;
				defaultHP = 302;
				MELEE = 30;
				defaultMELEE = 8;
				RANGED = 15;
				defaultRANGED = 5;
                break;
        }
		
		if(rank == 1)
		{
			monsterParameters.Add("HP", HP);
			monsterParameters.Add("MELEE", MELEE);
			monsterParameters.Add("RANGED", RANGED);
			return monsterParameters;
		}
		
		// The loop stops at 50, so ranks above 50, and ranks below 1 which never match, all get
		// rank 50 values, e.g. BASIC HP 270 + 49×144 = 7326.
		for(int i = 2 ; i <= 50 ; i++)
		{
			HP += defaultHP;
			MELEE += defaultMELEE;
			RANGED += defaultRANGED;
			
			if (rank == i) break;
		}
		
		monsterParameters.Add("HP", HP);
		monsterParameters.Add("MELEE", MELEE);
		monsterParameters.Add("RANGED", RANGED);
		return monsterParameters;
    }

	/// <summary>
	/// LM is refreshed on every call, but the Spine handlers are subscribed only the first time,
	/// because a cached _animation returns early.
	/// </summary>
	void initialize () {
		LM = LevelManager.Instance;
		if (_animation != null) return;
		_animation = gameObject.GetComponent<SkeletonAnimation>();
		_animation.state.Start += Begin;
		_animation.state.End+=End;
		_animation.state.Event+= Event;
	}

	/// <summary>
	/// Begin, End and Event are Spine AnimationState callbacks; each updates overridePlaying and
	/// then reports the current entry on that track through its delegate.
	/// </summary>
	public void Begin ( Spine.AnimationState state , int trackIndex )
    {
        overridePlaying = false ;

        Started(state.GetCurrent( trackIndex ).ToString() ) ;
    }

    public void End ( Spine.AnimationState state , int trackIndex )
    {
        overridePlaying = true ;

        Finish(state.GetCurrent ( trackIndex ).ToString() ) ;
    }

    public void Event ( Spine.AnimationState state, int trackIndex, Spine.Event e )
    {
        overridePlaying = false ;

        EventDone(e.ToString() ,state.GetCurrent( trackIndex ).ToString() )  ;
    }

    public void idlePlay()
    {
        if(_animation == null )
        {
            initialize();
        }

        overridePlaying = false ;

        _animation.timeScale = 1;

        _animation.state.SetAnimation(0,"Idle",true) ;
    }

    /// <summary>
    /// Plays Entry once and queues a looping Idle behind it, but only while overridePlaying is
    /// true, meaning the last Spine event was a track ending.
    /// </summary>
    public void entryPlay()
    {
        if(_animation == null )
        {
            initialize();
        }

        if(!overridePlaying) return;

        _animation.state.SetAnimation(0 , "Entry" , false) ;
        _animation.state.AddAnimation(0, "Idle", true , 0 ) ;
    }

    public void walkPlay()
    {
        if(_animation == null )
        {
            initialize();
        }

        overridePlaying = false ;
		
		// Stops any slap effect left over from a hit half a second after walking begins.
		StartCoroutine(StopBloodEffect());
        _animation.state.SetAnimation(0 , "Walk" , true) ;
		// Read after SetAnimation so GetCurrent(0) is the new Walk entry; this is the length of
		// one walk loop.
		walkAnimDur = _animation.state.GetCurrent(0).Animation.Duration;
    }

    public void rangeAttackPlay()
    {
        if(_animation == null )
        {
            initialize();
        }

        overridePlaying = false ;

        _animation.state.SetAnimation(0 , "RangedAttack" , false) ;
        _animation.state.AddAnimation(0 , "Idle" , true , 0 ) ;
    }

    public void meleeAttackPlay()
    {
        if(_animation == null )
        {
            initialize();
        }
        
        overridePlaying = false ;
		
		_animation.state.SetAnimation(0 , "MeleeAttack" , false) ;
		
		// KAMIKAZE and FISHERMAN get no Idle queued after their melee attack.
		if(_name != Name.KAMIKAZE && _name != Name.FISHERMAN) _animation.state.AddAnimation(0 , "Idle" , true , 0 ) ;
    }

    /// <summary>
    /// Leaves overridePlaying unchanged. thenIdle false loops Attacked until another animation
    /// replaces it; thenIdle true plays it once and then loops Idle.
    /// </summary>
    public void attackedPlay(bool thenIdle = false , bool playSound = true )
    {
        if(_animation == null )
        {
            initialize();
        }

        _animation.timeScale = 1;

		// The hurt sound is skipped for a dying monster or while the last hurt clip is still
		// within its length; its time stamp is written only after the 0.1 s delay.
		if(!isPlaying(hurtAudio) && playSound && _hp > 0) StartCoroutine(PlaySingleShotDelayed(hurtAudio, 0.1f));

		if(thenIdle)
		{
			_animation.state.SetAnimation(0 , "Attacked" , false) ;
			_animation.state.AddAnimation(0 , "Idle" , true , 0 ) ;
		}
		else _animation.state.SetAnimation(0 , "Attacked" , true) ;
		
		// Started before slapFX.Play so the effect shows for the default 0.5 s and is then
		// stopped.
		StartCoroutine(StopBloodEffect());
		
		slapFX.Play();
    }

    public void diePlay()
    {
        if(_animation == null )
        {
            initialize();
        }

        overridePlaying = false ;

        _animation.timeScale = 1;

        _animation.state.SetAnimation(0 , "Die" , false) ;

		StartCoroutine(StopBloodEffect());

        PlaySingleShot(dieAudio);
    }

    public void FlipSkeleton()
    {
        if(_animation == null )
        {
            initialize();
        }

        _animation.skeleton.FlipX = true;
    }
	
	public void ChangeSkin (string skin)
	{
		if(_animation == null )
		{
			initialize();
		}
		
		// Clearing the skin first makes SetSkin apply the new skin as a fresh assignment rather
		// than as a swap from the previous one.
		_animation.skeleton.Skin = null;
		
		_animation.skeleton.SetSkin(skin);
	}

    public void SetAnimationSpeed(float speed)
    {
        if (_animation == null)
        {
            initialize();
        }

        _animation.timeScale = speed;
    }

    /// <summary>
    /// Stamps the clip with Time.time right away, so isPlaying treats it as busy for one clip
    /// length.
    /// </summary>
    public void PlaySingleShot(AudioClip clip)
    {
        audio.PlayOneShot(clip);
        if (!audioClips.ContainsKey(clip))
        {
            audioClips.Add(clip, 0);
        }
        audioClips[clip] = Time.time;
    }

    public IEnumerator PlaySingleShotDelayed(AudioClip clip, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        audio.PlayOneShot(clip);
        if (!audioClips.ContainsKey(clip))
        {
            audioClips.Add(clip, 0);
        }
        audioClips[clip] = Time.time;
    }

    /// <summary>
    /// A clip that was never played through PlaySingleShot or PlaySingleShotDelayed counts as not
    /// playing.
    /// </summary>
    public bool isPlaying(AudioClip clip)
    {
        if (audioClips.ContainsKey(clip) && Time.time - audioClips[clip] < clip.length) return true;
        else return false;
    }
	
	/// <summary>
	/// Stops slapFX after the delay only if it is still running, so several overlapping calls are
	/// harmless.
	/// </summary>
	public IEnumerator StopBloodEffect ( float delay = 0.5f )
	{
		yield return new WaitForSeconds(delay);
		
		if(slapFX.isPlaying) slapFX.Stop();
	}
}
