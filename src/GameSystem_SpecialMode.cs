/*
 * Runs the two special stage modes, a countdown timer (TIME_LIMIT) and a move budget (MOVE_LIMIT),
 * on top of MainGameSystem, and hands NORMAL and SURVIVAL play to the base class except for
 * createMonster, which is replaced only for SURVIVAL. InitLevel fills the limit and, three seconds
 * later, ShowupTablet shows it on the tablet label and slides the label in. When that tween
 * finishes it sets startCounter, which Update reads to run the countdown. Each turn turns the
 * number of blocks cleared into damage, with tiered combo multipliers, and moves are taken from
 * moveLimit. When the limit runs out, Update saves the monster's hp and plays its melee attack,
 * and ResurrectHero later refills the limit and puts that hp back.
 */
using UnityEngine;

public class GameSystem_SpecialMode : MainGameSystem
{
	/// <summary>
	/// Seconds left in TIME_LIMIT mode. Update lowers it by frame time, and RestoreLimitPoints and
	/// ResurrectHero cap it at 90.
	/// </summary>
	private float timeLimit;

	/// <summary>
	/// Moves left in MOVE_LIMIT mode. It goes down in PlayMonsterDamage and in updatePlayerAttack,
	/// but not while the monster is frozen.
	/// </summary>
	private int moveLimit;

	/// <summary>
	/// Raised when the limit runs out. Update acts on it only once the state is GAME_PLAYING, so it
	/// can wait across frames while an animation finishes.
	/// </summary>
	private bool monsterBlowsUp;

	/// <summary>
	/// Monster hp saved when the limit ran out, restored by ResurrectHero.
	/// </summary>
	private float lastMonsterHp;

	/// <summary>
	/// Last whole second that ran the colour and sound step. 0 means none yet, so the step runs on
	/// the next frame. RestoreLimitPoints clears it because after time is added the higher second
	/// would fail the "lower than before" test.
	/// </summary>
	private int prevTimeLimit;

	/// <summary>
	/// True while the looping alpha tween runs. It stops a second loop from starting and lets the
	/// white branch end the loop.
	/// </summary>
	private bool isTabletBlinking;

	private int displayTenths;

	private int displaySeconds;

	private int displayMinutes;

	protected void Start()
	{
		base.Start();
	}

	protected override void InitLevel()
	{
		if (playMode == PlayMode.NORMAL || playMode == PlayMode.SURVIVAL)
		{
			base.InitLevel();
			return;
		}
		// Takes the queue entry with order 1 and names its sprite after the level's first enemy,
		// in lower case.
		MonsterQueue monsterQueue = monstersQueue.Find((MonsterQueue queue) => queue.order == 1);
		monsterQueue.monster.spriteName = levelContainer.enemies[0].Name.ToString().ToLower();
		monsterQueue.state = MonsterQueue.State.NORMAL;
		// A limit starts full: 90 seconds or 22 moves, the caps of RestoreLimitPoints.
		timeLimit = 90f;
		moveLimit = 22;
		// Invoke calls by method name, so renaming ShowupTablet would silently stop the tablet and
		// the countdown.
		base.Invoke("ShowupTablet", 3f);
	}

	private void ShowupTablet()
	{
		if (playMode == PlayMode.TIME_LIMIT)
		{
			// Digits are not padded. For example, 75.5 seconds gives tenths 5, seconds 15 and
			// minutes 1, shown as "1:15:5".
			displayTenths = (int)(timeLimit * 10f % 10f);
			displaySeconds = (int)timeLimit % 60;
			displayMinutes = (int)timeLimit / 60;
			LM.uiElms._tabletLabel.text = string.Format("{0}:{1}:{2}", displayMinutes, displaySeconds, displayTenths);
			// The tutorial popup shows only while the PlayerPrefs flag is 0, then sets the flag to
			// 1. Time and move modes use separate flags but the same message.
			if (UnityEngine.PlayerPrefs.GetInt("KEY_SPECIAL_STAGE_TABLET_SHOWUP_TUTORIAL", 0) == 0)
			{
				LM.popupContainer.messagePopup.message.text = Localization.Get(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57406));
				LM.popupContainer.current = PopupsContainer.PopupType.TUTORIAL_POPUP;
				LM.popupContainer.messagePopup.show = true;
				UnityEngine.PlayerPrefs.SetInt("KEY_SPECIAL_STAGE_TABLET_SHOWUP_TUTORIAL", 1);
			}
		}
		else
		{
			LM.uiElms._tabletLabel.text = moveLimit.ToString();
			if (UnityEngine.PlayerPrefs.GetInt("KEY_COLOR_STAGE_TABLET_SHOWUP_TUTORIAL", 0) == 0)
			{
				LM.popupContainer.messagePopup.message.text = Localization.Get(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57406));
				LM.popupContainer.current = PopupsContainer.PopupType.TUTORIAL_POPUP;
				LM.popupContainer.messagePopup.show = true;
				UnityEngine.PlayerPrefs.SetInt("KEY_COLOR_STAGE_TABLET_SHOWUP_TUTORIAL", 1);
			}
		}
		// Slides the label to (0, 450, -5) over half a second. OnTabletMoved starts the counter
		// only when this finishes, so no time is spent before the tablet is in place.
		TweenPosition twPos = TweenPosition.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, new Vector3(0f, 450f, -5f));
		EventDelegate.Add(twPos.onFinished, OnTabletMoved);
	}

	protected override GameObject createMonster(int index)
	{
		if (playMode != PlayMode.SURVIVAL)
		{
			return base.createMonster(index);
		}
		// Clears the shade and the monster attack state before the next survival monster appears.
		LM.uiElms._shade.transform.localPosition = _shadeHidePos;
		monsterAttacks = false;
		monsterTargets = false;
		monsterAttackIncr = 0;
		LM.uiElms._monsterBlock.fillAmount = 0f;
		// monsterIdSurvival counts from 1, so 1 picks the first collection entry.
		MonsterCollection.MonsterContainer monsterContainer = monsterCollection.monsters[monsterIdSurvival - 1];
		GameObject monsterObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Enemies/" + monsterContainer.PrefabName));
		monsterObject.transform.parent = LM.uiElms._panelCharacters.transform;
		monsterObject.transform.localPosition = LM.uiElms._monsterSpawnPoint.localPosition + new Vector3(0f, 0f, zIndexMonster);
		monsterObject.transform.localScale = new Vector3(1f, 1f, 1f);
		monsterObject.GetComponent<Renderer>().material.renderQueue = 3001;
		_monster = monsterObject.GetComponent<Monster>();
		_monster.startSpecialInit = true;
		_monster.specialEnemy = monsterContainer;
		_monster.monsterRankSurvival = monsterRankSurvival;
		_monster.Finish = OnFinishedMonsterAnim;
		_monster.Started = OnStartedMonsterAnim;
		_monster.EventDone = OnEventMonsterAnim;
		_monster.entryPlay();
		// The hatch animation plays only for the first monster of the level.
		if (!isLevelStarted)
		{
			LM.uiElms._hatch.SetBool("IS_HATCHING", true);
			isLevelStarted = true;
		}
		_monsters.Add(_monster);
		// Keeps at most three monsters. Adding a fourth destroys the oldest.
		if (_monsters.Count > 3)
		{
			UnityEngine.Object.Destroy(_monsters[0].gameObject);
			_monsters.Remove(_monsters[0]);
		}
		// On stage 1 or lower the talk line waits one second. Later stages play it at once.
		float delayTime = (_currentStage <= 1) ? 1f : 0f;
		StartCoroutine(_monster.PlaySingleShotDelayed(_monster.talkAudio[0], delayTime));
		return monsterObject;
	}

	protected override void PlayMonsterDamage()
	{
		if (playMode == PlayMode.NORMAL || playMode == PlayMode.SURVIVAL)
		{
			base.PlayMonsterDamage();
			return;
		}
		string damageText;
		// A critical hit puts a fixed text before the number.
		if (isCritical)
		{
			damageText = tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57558) + _monsterGetDamage.ToString();
		}
		else
		{
			damageText = _monsterGetDamage.ToString();
		}
		GameObject damageLabel = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57582)));
		// The damage label appears 100 units above the monster.
		Vector2 labelPosition = new Vector2(_monster.transform.localPosition.x, _monster.transform.localPosition.y + 100f);
		damageLabel.GetComponent<DamageLabel>().go(damageText, LM.uiElms._panelCharacters, labelPosition, Color.green);
		isCritical = false;
		updateUI();
		// A dead monster plays its death animation and returns early, so no move is spent on the
		// killing blow.
		if (_monster._hp <= 0f)
		{
			RestoreMonsterShader();
			_monster.SetAnimationSpeed(1f);
			_gameState = GameState.GAME_MONSTER_ANIMATING;
			_monster.diePlay();
			return;
		}
		// When the turn count reaches 0, the monster is unfrozen and the turn count reset to 1.
		if (_monster._turn <= 0)
		{
			if (_monster.isFrozen)
			{
				_monster.isFrozen = false;
				_monster.idlePlay();
			}
			_monster._turn = 1;
			_monster._maxturn = 1;
		}
		// During the bus animation no move is spent and the method returns before the shade is
		// hidden or the state goes back to GAME_PLAYING.
		if (!_monster.isFrozen && _gameState != GameState.GAME_BUS_ANIMATING)
		{
			moveLimit--;
		}
		if (_gameState == GameState.GAME_BUS_ANIMATING)
		{
			return;
		}
		LM.uiElms._shade.transform.localPosition = _shadeHidePos;
		_gameState = GameState.GAME_PLAYING;
	}

	protected override void RestoreLimitPoints()
	{
		base.RestoreLimitPoints();
		if (playMode == PlayMode.TIME_LIMIT)
		{
			// For example, 80 seconds plus 15 is 95, which is capped to 90. In other modes moves
			// rise by 3 up to 22, so 20 becomes 22.
			timeLimit += 15f;
			if (timeLimit > 90f)
			{
				timeLimit = 90f;
			}
			prevTimeLimit = 0;
		}
		else
		{
			moveLimit += 3;
			if (moveLimit > 22)
			{
				moveLimit = 22;
			}
		}
	}

	public override void ResurrectHero(int reviveValue)
	{
		base.ResurrectHero(reviveValue);
		if (playMode != PlayMode.TIME_LIMIT && playMode != PlayMode.MOVE_LIMIT)
		{
			return;
		}
		if (playMode == PlayMode.TIME_LIMIT)
		{
			// Integer arithmetic before the float store. reviveValue 50 gives 45 seconds or 11
			// moves, and 33 gives 29 seconds or 7 moves. Values over 100 hit the caps.
			timeLimit = 90 * reviveValue / 100;
			if (timeLimit > 90f)
			{
				timeLimit = 90f;
			}
		}
		else
		{
			moveLimit = 22 * reviveValue / 100;
			if (moveLimit > 22)
			{
				moveLimit = 22;
			}
		}
		startCounter = true;
		// The monster re-enters from the kamikaze spawn point with the hp saved when it blew up.
		_monster.transform.localPosition = LM.uiElms._kamikazeSpawnPoint.localPosition;
		_monster._hp = lastMonsterHp;
		_monster.entryPlay();
	}

	private void OnTabletMoved()
	{
		startCounter = true;
	}

	protected override void updatePlayerAttack()
	{
		if (playMode == PlayMode.NORMAL || playMode == PlayMode.SURVIVAL)
		{
			base.updatePlayerAttack();
			return;
		}
		if (_monster == null)
		{
			blockAfterAttackNum = 0;
			return;
		}
		// Work runs only once per finished move, on the MOVING to IDLE change.
		if (_playerAction != PlayerActions.MOVING)
		{
			return;
		}
		comboMultiplier = 0;
		comboSoundIndex = 0;
		_playerAction = PlayerActions.IDLE;
		DestroyWrongBlocks();
		LM.uiElms._shade.transform.localPosition = _shadeShowPos;
		// A turn with no blocks cleared drops any pending multiplier and still spends a move while
		// the monster isn't frozen.
		if (blockAfterAttackNum <= 0)
		{
			canUseDamageMultiplier = false;
			damageMultiplier = 1f;
			LM.uiElms.damageMultiply.SetActive(false);
			_gameState = GameState.GAME_PLAYING;
			LM.uiElms._shade.transform.localPosition = _shadeHidePos;
			if (!_monster.isFrozen)
			{
				moveLimit--;
			}
			if (_monster._turn <= 1)
			{
				_monster._turn = 1;
				_monster.isFrozen = false;
			}
			blockAfterAttackNum = 0;
			return;
		}
		string description = null;
		float nextMultiplier = 1f;
		// Each block scores 10, and the tiers below add a bonus. More than 50 blocks adds 2, more
		// than 35 adds 1.5, more than 25 adds 0.8, more than 15 adds 0.5, and 15 or fewer adds
		// nothing.
		missionRecord += blockAfterAttackNum * 10;
		if (blockAfterAttackNum > 50)
		{
			description = Localization.Get(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57628));
			// A tier bonus boosts the next attack, not this one. Start with 40 blocks and a
			// multiplier of 1: damageMultiplier becomes 2.5 but damage is base × 40. A following
			// 20 blocks deal base × 20 × 2.5 and leave 1.5 for the attack after.
			if (canUseDamageMultiplier)
			{
				nextMultiplier += 2f;
			}
			else
			{
				damageMultiplier += 2f;
			}
			missionRecord += 1000;
		}
		else if (blockAfterAttackNum > 35)
		{
			description = Localization.Get(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57670));
			if (canUseDamageMultiplier)
			{
				nextMultiplier += 1.5f;
			}
			else
			{
				damageMultiplier += 1.5f;
			}
			missionRecord += 500;
		}
		else if (blockAfterAttackNum > 25)
		{
			description = Localization.Get(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57708));
			if (canUseDamageMultiplier)
			{
				nextMultiplier += 0.8f;
			}
			else
			{
				damageMultiplier += 0.8f;
			}
			missionRecord += 300;
		}
		else if (blockAfterAttackNum > 15)
		{
			description = Localization.Get(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57740));
			if (canUseDamageMultiplier)
			{
				nextMultiplier += 0.5f;
			}
			else
			{
				damageMultiplier += 0.5f;
			}
			missionRecord += 100;
		}
		if (description != null)
		{
			LM.uiElms._descriptLabel.text = description;
			LM.uiElms._descriptLabel.gameObject.GetComponent<Animator>().Play(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(57766));
		}
		int critRange = 0;
		float damage;
		// CRASHGIRL uses her melee stats once the monster has reached its last step. Every other
		// case uses ranged stats.
		if (_hero._name == Hero.Name.CRASHGIRL && _monster._currentStep >= _monster._totalSteps)
		{
			damage = _hero._meleeAttackPoint;
			if (_hero._meleeAttackCrit > 0f)
			{
				// A crit value of 25 gives critRange 4, and Random.Range(1, 5) returns 1 to 4, so
				// there is a one in four chance. Values of 0, or over 100, give no crit.
				critRange = (int)(100f / _hero._meleeAttackCrit);
			}
		}
		else
		{
			damage = _hero._rangeAttackPoint;
			if (_hero._rangeAttackCrit > 0f)
			{
				critRange = (int)(100f / _hero._rangeAttackCrit);
			}
		}
		if (canUseDamageMultiplier)
		{
			damage *= blockAfterAttackNum * damageMultiplier;
			damageMultiplier = nextMultiplier;
		}
		else
		{
			damage *= blockAfterAttackNum;
		}
		canUseDamageMultiplier = damageMultiplier > 1f;
		if (canUseDamageMultiplier)
		{
			LM.uiElms.damageMultiply.GetComponent<DamageMultiply>().damage = damageMultiplier;
			LM.uiElms.damageMultiply.SetActive(true);
		}
		else
		{
			LM.uiElms.damageMultiply.SetActive(false);
		}
		if (critRange > 0 && UnityEngine.Random.Range(1, critRange + 1) == 1)
		{
			isCritical = true;
			damage *= 2f;
		}
		// Best block count and best damage are kept in EncryptedPlayerPrefs. Damage is cut to an
		// int.
		int bestBlocks = EncryptedPlayerPrefs.GetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56600), 0);
		if (blockAfterAttackNum > bestBlocks)
		{
			EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56600), blockAfterAttackNum);
		}
		int bestDamage = EncryptedPlayerPrefs.GetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(55904), 0);
		if (damage > bestDamage)
		{
			EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(55904), (int)damage);
		}
		missionRecord += (int)damage;
		missionRecordScore.setNumberTo(missionRecord, 50, string.Empty, true);
		_monster._hp -= damage;
		// PlayMonsterDamage shows this value once StartHeroAttack's animation lands.
		_monsterGetDamage = damage;
		StartHeroAttack();
		blockAfterAttackNum = 0;
	}

	protected void Update()
	{
		base.Update();
		if (startCounter)
		{
			if (playMode == PlayMode.TIME_LIMIT)
			{
				// The timer stands still while the monster is frozen or a pause or tutorial popup
				// is open, but the label is still redrawn.
				if (!_monster.isFrozen && LM.popupContainer.current != PopupsContainer.PopupType.PAUSE_POPUP && LM.popupContainer.current != PopupsContainer.PopupType.TUTORIAL_POPUP)
				{
					timeLimit -= Time.deltaTime;
				}
				displayTenths = (int)(timeLimit * 10f % 10f);
				displaySeconds = (int)timeLimit % 60;
				displayMinutes = (int)timeLimit / 60;
				LM.uiElms._tabletLabel.text = string.Format("{0}:{1}:{2}", displayMinutes, displaySeconds, displayTenths);
				// CeilToInt means 9.2 seconds counts as 10, so the yellow stage shows while any
				// part of the tenth second is left. The branch runs once per new whole second: 10
				// to 6 turns yellow, blinks and alerts, 5 to 1 turns red with an alarm, 0 plays
				// the end sound, and above 10 turns white and ticks.
				int currentSeconds = Mathf.CeilToInt(timeLimit);
				if (currentSeconds < prevTimeLimit || prevTimeLimit == 0)
				{
					prevTimeLimit = currentSeconds;
					if (prevTimeLimit <= 10 && prevTimeLimit > 5)
					{
						if (LM.uiElms._tabletLabel.color != Color.yellow)
						{
							LM.uiElms._tabletLabel.color = Color.yellow;
						}
						if (!isTabletBlinking)
						{
							isTabletBlinking = true;
							TweenAlpha.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, 0.7f).style = UITweener.Style.Loop;
						}
						LM.PlaySingleShot(LM.levelData.countdownAlert);
					}
					else if (prevTimeLimit <= 5 && prevTimeLimit > 0)
					{
						if (LM.uiElms._tabletLabel.color != Color.red)
						{
							LM.uiElms._tabletLabel.color = Color.red;
						}
						LM.PlaySingleShot(LM.levelData.coundownAlarm);
					}
					else if (prevTimeLimit == 0)
					{
						TweenAlpha.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, 1f).style = UITweener.Style.Once;
						LM.PlaySingleShot(LM.levelData.coundownZero);
					}
					else
					{
						if (isTabletBlinking)
						{
							LM.uiElms._tabletLabel.color = Color.white;
							TweenAlpha.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, 1f).style = UITweener.Style.Once;
							isTabletBlinking = false;
						}
						LM.PlaySingleShot(LM.levelData.countdownTick);
					}
				}
				// At zero the counter stops, so the "0 means none yet" test in the step above is
				// not reached again.
				if (timeLimit <= 0f)
				{
					monsterBlowsUp = true;
					startCounter = false;
					return;
				}
			}
			else if (playMode == PlayMode.MOVE_LIMIT)
			{
				// Uses the same colour stages as the timer, without sounds, and is checked every
				// frame.
				LM.uiElms._tabletLabel.text = moveLimit.ToString();
				if (moveLimit <= 10 && moveLimit > 5)
				{
					if (LM.uiElms._tabletLabel.color != Color.yellow)
					{
						LM.uiElms._tabletLabel.color = Color.yellow;
					}
					if (!isTabletBlinking)
					{
						isTabletBlinking = true;
						TweenAlpha.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, 0.7f).style = UITweener.Style.Loop;
					}
				}
				else if (moveLimit <= 5 && moveLimit > 0)
				{
					if (LM.uiElms._tabletLabel.color != Color.red)
					{
						LM.uiElms._tabletLabel.color = Color.red;
					}
				}
				else if (moveLimit == 0)
				{
					TweenAlpha.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, 1f).style = UITweener.Style.Once;
				}
				else if (isTabletBlinking)
				{
					LM.uiElms._tabletLabel.color = Color.white;
					TweenAlpha.Begin(LM.uiElms._tabletLabel.gameObject, 0.5f, 1f).style = UITweener.Style.Once;
					isTabletBlinking = false;
				}
				// Running out of moves only matters while the monster is still alive.
				if (moveLimit <= 0 && _monster._hp > 0f)
				{
					monsterBlowsUp = true;
					startCounter = false;
					return;
				}
			}
		}
		// The saved hp lets ResurrectHero bring the monster back as it was.
		if (monsterBlowsUp && _gameState == GameState.GAME_PLAYING)
		{
			lastMonsterHp = _monster._hp;
			_gameState = GameState.GAME_MONSTER_ANIMATING;
			_monster.isFrozen = false;
			_monster.meleeAttackPlay();
			monsterBlowsUp = false;
		}
	}

	protected void LateUpdate()
	{
		base.LateUpdate();
	}
}
