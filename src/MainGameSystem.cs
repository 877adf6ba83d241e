using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match-3 mission's base: the level, the board, the hero team, the monsters, the bus and the
/// wall, and the turn that joins them. GameSystem_3Match finds, swaps, clears and refills blocks;
/// GameSystem_SpecialMode runs the time- and move-limit modes; this class sets the mission up,
/// plays the hero's attack, the monster's turn and the bus strikes through their animation
/// callbacks, and ends the mission.
/// </summary>
public class MainGameSystem : MonoBehaviour {

    public enum PlayMode {
        NA,
        STORY,
        SURVIVAL,
        NORMAL,
        TIME_LIMIT,
        MOVE_LIMIT
    }

    public enum GameState {
        GAME_READY,
        GAME_WORK,
        GAME_PLAYING,
        GAME_SELECT_BLOCK,
        GAME_SELECT_WRONG_BLOCK,
        GAME_SWAP_BLOCK,
        GAME_BUSY,
        GAME_MONSTER_ANIMATING,
        GAME_BUS_ANIMATING
    }

    public enum PlayerActions {
        IDLE,
        MOVING,
        WAITING
    }

    /// <summary>
    /// Block colours, numbered as PowerStrike.Power so that a colour and its gauge share a value.
    /// </summary>
    public enum CommonBlock {
        NONE = 0,
        GREEN = 1,
        RED = 2,
        ORANGE = 3,
        BLUE = 4,
        PURPLE = 5
    }

    public enum ClosedBlock {
        NONE,
        CHAINED,
        DIRTY,
        FIXED
    }

    public enum SpecialBlock {
        NONE,
        MATCHED_4_HOR,
        MATCHED_4_VER,
        MATCHED_5,
        MATCHED_CROSS
    }

    // Data and prefabs loaded by path.
    const string LEVEL_COLLECTION = "LevelCollection";
    const string MONSTER_COLLECTION = "MonsterCollection";
    const string ENEMY_PREFABS = "Prefabs/Enemies/";
    const string DAMAGE_LABEL_PREFAB = "Prefabs/DamageLabel";
    const string DAMAGE_LABEL_PANEL = "PVP_Panel";

    // Names of the lock effects put under a block; GameSystem_3Match looks the first two up.
    const string CHAIN_EFFECT = "ChainExplosion";
    const string SLIME_EFFECT = "SlimeExplosion";
    const string STONE_EFFECT = "StoneBlock";

    // Monster animations.
    const string MONSTER_MELEE = "MeleeAttack";
    const string MONSTER_RANGED = "RangedAttack";
    const string MONSTER_DIE = "Die";
    const string MONSTER_SHADER = "Unlit/Transparent Colored";

    const string HATCH_OPEN = "IS_HATCHING";

    // An animation whose end never comes is given up on after this many seconds.
    const float ANIMATION_WAIT = 4f;
    // Time between the start of the mission (or a new monster) and the first move.
    const float INTRO_TIME = 1.5f;
    const float NEXT_MONSTER_DELAY = 1f;
    const float GAME_END_DELAY = 1.5f;
    const float BUS_RETURN_TIME = 0.5f;
    // Orbs that reached the end of a blast line linger this long for their trails.
    const float ORB_LINGER = 0.3f;
    // Where a fallen hero waits, from the hero's spot.
    static readonly Vector3 OFF_FIELD = new Vector3(-5000f, 0f, 0f);

    // Monster defaults for prefabs that leave them unset.
    const int DEFAULT_MONSTER_TURNS = 3;
    const int DEFAULT_MONSTER_STEPS = 3;
    const int DEFAULT_MELEE_DISTANCE = 150;
    const int DEFAULT_POWER_BLOCKS = 3;

    // Survival: each wave's monster is one rank stronger every this many waves, and hits 5% harder
    // for each attack it has already made.
    const int SURVIVAL_WAVES_PER_RANK = 3;
    const float SURVIVAL_RAGE = 0.05f;

    protected LevelManager LM;

    // Board: cells across and down, cell size, the border inside the board and the gap between cells.
    public Vector2 _tilesNum = new Vector2(7f, 7f);
    public Vector2 _tileSize = new Vector2(90f, 90f);
    public Vector2 _boardPadding = new Vector2(10f, 10f);
    public Vector2 _tilesMargin = new Vector2(2f, 2f);
    public Block[,] _tiles;

    /// <summary>
    /// The hero team in play order; left empty, every hero in the scene takes part.
    /// </summary>
    public Hero[] heroes;

    [System.NonSerialized]
    public Hero _hero;
    [System.NonSerialized]
    public Monster _monster;
    [System.NonSerialized]
    public Bus _bus;
    [System.NonSerialized]
    public NumberLabel missionRecordScore;

    public List<Monster> _monsters = new List<Monster>();
    public List<MonsterQueue> monstersQueue = new List<MonsterQueue>();
    public List<HeroQueue> heroesQueue = new List<HeroQueue>();

    public GameState _gameState = GameState.GAME_READY;
    public PlayerActions _playerAction = PlayerActions.IDLE;
    public PlayMode playMode = PlayMode.NORMAL;

    public LevelCollection levelCollection;
    public LevelCollection.LevelContainer levelContainer;
    public MonsterCollection monsterCollection;

    /// <summary>
    /// The monster being fought, from 1: its place in the level's enemies, or the survival wave.
    /// </summary>
    public int _currentStage = 1;

    public bool _gameEnd;
    public bool isLevelWon;
    public bool isLevelStarted;
    public bool _isFilling;
    public bool _isPushing;
    public bool isSpecialActivated;
    public bool isCritical;
    public bool canUseDamageMultiplier;
    public bool monsterAttacks;
    public bool monsterTargets;
    public bool startCounter;

    public float damageMultiplier = 1f;
    public float _monsterGetDamage;
    public float zIndexMonster = -1f;

    public int blockAfterAttackNum;
    public int comboMultiplier;
    public int comboSoundIndex;
    public int missionRecord;
    public int monsterAttackIncr;
    public int monsterIdSurvival = 1;
    public int monsterRankSurvival = 1;

    public Vector3 _shadeHidePos;
    public Vector3 _shadeShowPos;

    List<Hero> team = new List<Hero>();
    Wall _wall;
    // The copies of the wall bought for this mission on the preparation slider.
    int _wallCopies;
    Vector3 _busHomePos;

    // Waiting for the hero and the monster to be ready before the next move.
    bool _waitSetup;
    float _setupTime;
    Hero _preparedHero;
    Monster _preparedMonster;
    Vector3 _monsterStartPos;

    // Animations under way, each ended by its animation's end or by its deadline.
    bool _heroAttackPending, _heroAttackDone;
    float _heroAttackDeadline;
    bool _heroDiePending, _heroDieDone;
    float _heroDieDeadline;
    bool _monsterAttackPending, _monsterAttackDone, _monsterAttackMelee, _monsterHitShown;
    float _monsterAttackDeadline;
    bool _monsterDiePending, _monsterDieDone;
    float _monsterDieDeadline;
    bool _busStrikePending, _busStrikeDone;
    float _busStrikeDeadline;

    bool _monsterWalking;
    Vector3 _walkFrom, _walkTo;
    float _walkTime, _walkDuration;

    // The next monster attack hits twice as hard (a DAMAGE power used up).
    bool _monsterPowerBoost;
    int _survivalKills;
    bool _experienceSaved;
    bool _teamRested;

    #region Unity

    protected void Start() {
        LM = LevelManager.Instance;
        LM.mgs = this;
        if (LM.uiElms == null) {
            LM.uiElms = FindObjectOfType<UIElements>();
        }
        if (LM.levelData == null) {
            LM.levelData = FindObjectOfType<LevelData>();
        }
        if (LM.popupContainer == null) {
            LM.popupContainer = FindObjectOfType<PopupsContainer>();
        }

        LoadCollections();
        ChooseLevel();

        if (missionRecordScore == null) {
            missionRecordScore = LM.uiElms._scoreLabel;
        }
        missionRecord = 0;
        missionRecordScore.setNumberTo(0);

        // The shade covers the board until the first move is allowed.
        _shadeShowPos = LM.uiElms._shade.transform.localPosition;
        _shadeHidePos = _shadeShowPos + new Vector3(0f, 5000f, 0f);

        SetupBoard();
        SetupHeroes();
        SetupBus();
        SetupWall();

        monstersQueue = new List<MonsterQueue>(FindObjectsOfType<MonsterQueue>());
        monstersQueue.Sort((a, b) => a.order.CompareTo(b.order));

        _currentStage = 1;
        InitLevel();
        FillBoard();
        createMonster(0);

        if (!string.IsNullOrEmpty(levelContainer.MusicTheme)) {
            AudioManager.Instance.PlayMusicTheme(levelContainer.MusicTheme);
        }

        _gameState = GameState.GAME_READY;
        _waitSetup = true;
        _setupTime = Time.time + INTRO_TIME;
        updateUI();
    }

    protected void Update() {
        if (_gameEnd) {
            return;
        }

        PrepareNewcomers();
        FinishSetup();

        // The blasts are over when no set-off special is left on the board; the holes they left
        // are filled next.
        if (isSpecialActivated && !AnyBlockFiring()) {
            isSpecialActivated = false;
            _isFilling = true;
        }

        ResolveAnimations();
        StepMonsterWalk();
        updatePlayerAttack();
        WatchMonsterGauge();

        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnPauseButtonClick();
        }
    }

    protected void LateUpdate() {
        if (_gameEnd) {
            return;
        }
        // A block still held in the hand follows the board's state: once the board is no longer
        // waiting for a swap, the held block is put back.
        if (_gameState != GameState.GAME_SELECT_BLOCK && _gameState != GameState.GAME_SWAP_BLOCK && !Input.GetMouseButton(0)) {
            for (int i = 0; i < (int)_tilesNum.x; i++) {
                for (int j = 0; j < (int)_tilesNum.y; j++) {
                    Block b = _tiles[i, j];
                    if (b != null && !b.isMoving && b.transform.localScale.x > 1f) {
                        b.touchUp();
                    }
                }
            }
        }
    }

    #endregion

    #region Level set-up

    void LoadCollections() {
        TextAsset text = Resources.Load<TextAsset>(LEVEL_COLLECTION);
        levelCollection = LevelCollection.LoadFromText(text.text);
        text = Resources.Load<TextAsset>(MONSTER_COLLECTION);
        monsterCollection = MonsterCollection.LoadFromText(text.text);
    }

    /// <summary>
    /// Finds the level of LM.currentLevel and the mode it is played in. Mission 0 is survival. A
    /// story level is played as NORMAL; a mission the collection lacks plays the story levels in
    /// turn.
    /// </summary>
    void ChooseLevel() {
        int id = LM.currentLevel;
        if (LM.missionPlayMode == PlayMode.SURVIVAL) {
            id = 0;
        }
        levelContainer = levelCollection.GetLevelByName(id);
        if (levelContainer == null) {
            List<LevelCollection.LevelContainer> story = new List<LevelCollection.LevelContainer>();
            for (int i = 0; i < levelCollection.levels.Length; i++) {
                PlayMode m = levelCollection.levels[i].PlayMode;
                if (m == PlayMode.STORY || m == PlayMode.NORMAL) {
                    story.Add(levelCollection.levels[i]);
                }
            }
            levelContainer = story[Mathf.Max(0, id - 1) % story.Count];
            Debug.Log("Mission " + id + " is not in the level collection; level " + levelContainer.Name + " is played instead");
        }

        if (id == 0 || levelContainer.PlayMode == PlayMode.SURVIVAL) {
            playMode = PlayMode.SURVIVAL;
        } else if (levelContainer.PlayMode == PlayMode.TIME_LIMIT || levelContainer.PlayMode == PlayMode.MOVE_LIMIT) {
            playMode = levelContainer.PlayMode;
        } else if (LM.missionPlayMode == PlayMode.TIME_LIMIT || LM.missionPlayMode == PlayMode.MOVE_LIMIT) {
            playMode = LM.missionPlayMode;
        } else {
            playMode = PlayMode.NORMAL;
        }
    }

    /// <summary>
    /// Normal play shows the level's enemies in the monster queue; survival picks its first wave.
    /// </summary>
    protected virtual void InitLevel() {
        if (playMode == PlayMode.SURVIVAL) {
            _survivalKills = 0;
            monsterIdSurvival = SurvivalMonsterId(0);
            monsterRankSurvival = 1;
        } else {
            for (int i = 0; i < monstersQueue.Count; i++) {
                int index = monstersQueue[i].order - 1;
                if (index >= 0 && index < levelContainer.enemies.Length) {
                    monstersQueue[i].monster.spriteName = levelContainer.enemies[index].Name.ToString().ToLower();
                    monstersQueue[i].state = MonsterQueue.State.NORMAL;
                } else {
                    monstersQueue[i].state = MonsterQueue.State.NONE;
                }
            }
        }
        LM.uiElms._stageLabel.text = StageText();
    }

    /// <summary>
    /// Survival waves follow the survival level's enemies first, then any monster of the collection.
    /// The id counts from 1.
    /// </summary>
    int SurvivalMonsterId(int wave) {
        if (levelContainer.enemies != null && wave < levelContainer.enemies.Length) {
            string name = levelContainer.enemies[wave].Name.ToString();
            for (int i = 0; i < monsterCollection.monsters.Length; i++) {
                if (monsterCollection.monsters[i].Name == name) {
                    return i + 1;
                }
            }
        }
        return Random.Range(1, monsterCollection.monsters.Length + 1);
    }

    /// <summary>
    /// Makes the board texture fit the cells: padding round the edge, cells of _tileSize and the
    /// margins between them. tilePos counts from the texture's edges.
    /// </summary>
    void SetupBoard() {
        int nx = (int)_tilesNum.x;
        int ny = (int)_tilesNum.y;
        _tiles = new Block[nx, ny];

        UITexture board = LM.uiElms._board.GetComponent<UITexture>();
        if (board == null) {
            board = LM.uiElms._board.AddComponent<UITexture>();
        }
        board.width = Mathf.RoundToInt(2f * _boardPadding.x + nx * _tileSize.x + (nx - 1) * _tilesMargin.x);
        board.height = Mathf.RoundToInt(2f * _boardPadding.y + ny * _tileSize.y + (ny - 1) * _tilesMargin.y);
    }

    /// <summary>
    /// Lays out the first board: the level's tiles where it gives them, and elsewhere random
    /// colours that make no run of three.
    /// </summary>
    void FillBoard() {
        int nx = (int)_tilesNum.x;
        int ny = (int)_tilesNum.y;
        LevelCollection.Tile[,] given = new LevelCollection.Tile[nx, ny];
        CommonBlock[,] colours = new CommonBlock[nx, ny];
        if (levelContainer.tiles != null) {
            for (int i = 0; i < levelContainer.tiles.Length; i++) {
                int x, y;
                if (ParsePosition(levelContainer.tiles[i].Position, out x, out y) && x < nx && y < ny) {
                    given[x, y] = levelContainer.tiles[i];
                    colours[x, y] = ParseEnum(levelContainer.tiles[i].Type, CommonBlock.NONE);
                }
            }
        }

        int kinds = LM.levelData.blockPrefabs.Length;
        for (int j = 0; j < ny; j++) {
            for (int i = 0; i < nx; i++) {
                LevelCollection.Tile tile = given[i, j];
                SpecialBlock special = tile != null ? ParseEnum(tile.SpecialType, SpecialBlock.NONE) : SpecialBlock.NONE;
                int index = colours[i, j] != CommonBlock.NONE ? PrefabIndexOf(colours[i, j]) : -1;
                if (index < 0 && special != SpecialBlock.MATCHED_5) {
                    List<int> allowed = new List<int>();
                    for (int c = 0; c < kinds; c++) {
                        if (!MakesRun(colours, i, j, PrefabColour(c))) {
                            allowed.Add(c);
                        }
                    }
                    index = allowed.Count > 0 ? allowed[Random.Range(0, allowed.Count)] : Random.Range(0, kinds);
                    colours[i, j] = PrefabColour(index);
                }

                Block b = special != SpecialBlock.NONE ? NewSpecialBlock(special, colours[i, j], i, j) : pushNewItem(index, i, j);
                b.transform.localPosition = tilePos(i, j);
                _tiles[i, j] = b;

                ClosedBlock closed = tile != null ? ParseEnum(tile.ClosedType, ClosedBlock.NONE) : ClosedBlock.NONE;
                if (closed != ClosedBlock.NONE) {
                    LockBlock(b, closed);
                }
            }
        }
    }

    /// <summary>
    /// Whether the colour at (x, y) would complete a run of three with the colours known so far.
    /// </summary>
    static bool MakesRun(CommonBlock[,] colours, int x, int y, CommonBlock colour) {
        return Alike(colours, x, y, 1, 0, colour) + Alike(colours, x, y, -1, 0, colour) >= 2
            || Alike(colours, x, y, 0, 1, colour) + Alike(colours, x, y, 0, -1, colour) >= 2;
    }

    /// <summary>
    /// How many cells of the colour follow (x, y) in the direction (dx, dy).
    /// </summary>
    static int Alike(CommonBlock[,] colours, int x, int y, int dx, int dy, CommonBlock colour) {
        int count = 0;
        for (x += dx, y += dy; x >= 0 && y >= 0 && x < colours.GetLength(0) && y < colours.GetLength(1) && colours[x, y] == colour; x += dx, y += dy) {
            count++;
        }
        return count;
    }

    Block NewSpecialBlock(SpecialBlock special, CommonBlock colour, int x, int y) {
        GameObject prefab;
        string suffix = string.Empty;
        switch (special) {
            case SpecialBlock.MATCHED_4_HOR:
                prefab = LM.levelData.match4_Hor_BlockPrefab;
                suffix = "_hor";
                break;
            case SpecialBlock.MATCHED_4_VER:
                prefab = LM.levelData.match4_Ver_BlockPrefab;
                suffix = "_ver";
                break;
            case SpecialBlock.MATCHED_CROSS:
                prefab = LM.levelData.match5_Cross_BlockPrefab;
                suffix = "_cross";
                break;
            default:
                prefab = LM.levelData.match5_BlockPrefab;
                colour = CommonBlock.NONE;
                break;
        }
        GameObject go = Instantiate(prefab);
        go.transform.parent = LM.uiElms._panel.transform;
        go.transform.localScale = Vector3.one;
        Block b = go.GetComponent<Block>();
        b._specialType = special;
        b._type = colour;
        b._posInBoard = new Vector2(x, y);
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null) {
            if (colour != CommonBlock.NONE) {
                sprite.spriteName = "Block" + colour.ToString().ToLower() + "_light" + suffix;
            }
            sprite.width = (int)_tileSize.x;
            sprite.height = (int)_tileSize.y;
        }
        return b;
    }

    /// <summary>
    /// Positions are written "x,y" with x the column and y the row from the top.
    /// </summary>
    static bool ParsePosition(string text, out int x, out int y) {
        x = -1;
        y = -1;
        if (string.IsNullOrEmpty(text)) {
            return false;
        }
        string[] parts = text.Split(',');
        return parts.Length == 2 && int.TryParse(parts[0].Trim(), out x) && int.TryParse(parts[1].Trim(), out y) && x >= 0 && y >= 0;
    }

    static T ParseEnum<T>(string text, T fallback) where T : struct {
        T value;
        if (!string.IsNullOrEmpty(text) && System.Enum.TryParse<T>(text.Trim(), true, out value)) {
            return value;
        }
        return fallback;
    }

    /// <summary>
    /// The colour of a block prefab: its own, or by its place in LevelData.blockPrefabs (GREEN,
    /// RED, ORANGE, BLUE, PURPLE) when the prefab does not say.
    /// </summary>
    CommonBlock PrefabColour(int index) {
        GameObject prefab = LM.levelData.blockPrefabs[index];
        Block b = prefab != null ? prefab.GetComponent<Block>() : null;
        if (b != null && b._type != CommonBlock.NONE) {
            return b._type;
        }
        return (CommonBlock)(index % 5 + 1);
    }

    int PrefabIndexOf(CommonBlock colour) {
        for (int i = 0; i < LM.levelData.blockPrefabs.Length; i++) {
            if (PrefabColour(i) == colour) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The hero team: every hero that still has health, in the line-up order chosen on the
    /// mission's heroes page. The first one fights; the others wait off the field. The queue shows
    /// the whole team.
    /// </summary>
    void SetupHeroes() {
        List<Hero> all = new List<Hero>();
        if (heroes != null && heroes.Length > 0) {
            all.AddRange(heroes);
        } else {
            all.AddRange(FindObjectsOfType<Hero>());
            all.Sort((a, b) => SliderPage.GetHeroOrder(a._name).CompareTo(SliderPage.GetHeroOrder(b._name)));
        }

        team.Clear();
        for (int i = 0; i < all.Count; i++) {
            Hero hero = all[i];
            if (hero == null) {
                continue;
            }
            // Only the heroes that the map counts as unlocked fight; the others stay out of the scene.
            if (!Hero.IsUnlocked(hero._name)) {
                hero.gameObject.SetActive(false);
                continue;
            }
            hero.Finish = OnFinishedHeroAnim;
            hero.Started = OnStartedHeroAnim;
            hero.EventDone = OnEventHeroAnim;
            if (string.IsNullOrEmpty(hero.IDLE_ANIM)) {
                hero.IDLE_ANIM = "idle";
            }
            if (string.IsNullOrEmpty(hero.HURT_ANIM)) {
                hero.HURT_ANIM = "hurt";
            }
            if (string.IsNullOrEmpty(hero.DIE_ANIM)) {
                hero.DIE_ANIM = "die";
            }
            hero.queueOrder = team.Count + 1;
            team.Add(hero);
            // A hero whose saved health is 0 was knocked out in an earlier mission and sits this
            // one out; a hero never saved comes with full health.
            hero.isDead = EncryptedPlayerPrefs.GetInt(HeroKey(hero, "_hp"), -1) == 0;
            hero.gameObject.SetActive(false);
        }

        heroesQueue = new List<HeroQueue>(FindObjectsOfType<HeroQueue>());
        heroesQueue.Sort((a, b) => a.order.CompareTo(b.order));
        for (int i = 0; i < heroesQueue.Count; i++) {
            if (i < team.Count) {
                heroesQueue[i].hero.spriteName = team[i]._name.ToString().ToLower();
                heroesQueue[i].state = team[i].isDead ? HeroQueue.State.DEAD : HeroQueue.State.NORMAL;
            } else {
                heroesQueue[i].state = HeroQueue.State.NONE;
            }
        }

        // With the whole team knocked out nobody could fight, so the team comes back rested.
        Hero first = NextAliveHero(null);
        if (first == null && team.Count > 0) {
            _teamRested = true;
            for (int i = 0; i < team.Count; i++) {
                team[i].isDead = false;
                SetHeroQueueState(team[i], HeroQueue.State.NORMAL);
            }
            first = team[0];
        }
        if (first != null) {
            BringHero(first);
        }
    }

    Hero NextAliveHero(Hero after) {
        int start = after == null ? 0 : team.IndexOf(after) + 1;
        for (int i = start; i < team.Count; i++) {
            if (!team[i].isDead) {
                return team[i];
            }
        }
        return null;
    }

    void BringHero(Hero hero) {
        hero.gameObject.SetActive(true);
        hero.transform.parent = LM.uiElms._panelCharacters.transform;
        hero.transform.localPosition = LM.uiElms._heroSpawnPoint.localPosition + hero.posCorrection;
        hero.currentExp = 0;
        hero.startInit = true;
        _hero = hero;
        _waitSetup = true;
        _setupTime = Mathf.Max(_setupTime, Time.time + INTRO_TIME);
        if (_gameState != GameState.GAME_READY) {
            _gameState = GameState.GAME_WORK;
        }
    }

    static string HeroKey(Hero hero, string suffix) {
        return hero._name.ToString().ToLower() + suffix;
    }

    void SetupBus() {
        if (_bus == null) {
            _bus = FindObjectOfType<Bus>();
        }
        if (_bus == null) {
            return;
        }
        _busHomePos = _bus.transform.localPosition;
        _bus.Finish = OnFinishedBusAnim;
        _bus.Started = OnStartedBusAnim;
        _bus.EventDone = OnEventBusAnim;
        // The map saves the last power strike it opened in lower case ("minigun"); the buttons
        // compare the animation names ("Minigun").
        string robot = EncryptedPlayerPrefs.GetString(EPPrefs.ROBOT, LTypes.NONE);
        _bus.lastPowerStrike = string.IsNullOrEmpty(robot) ? string.Empty : robot.Substring(0, 1).ToUpper() + robot.Substring(1).ToLower();
        _bus.startInit = true;
    }

    void SetupWall() {
        _wall = FindObjectOfType<Wall>();
        if (_wall != null) {
            _wall.startInit = true;
        }
        _wallCopies = EncryptedPlayerPrefs.GetInt("WALL_COUNT", 0);
    }

    /// <summary>
    /// A new hero or monster is given what its prefab leaves unset and stands idle; the next move
    /// waits until it is ready.
    /// </summary>
    void PrepareNewcomers() {
        if (_hero != null && _hero.isInit && _preparedHero != _hero) {
            _preparedHero = _hero;
            int saved = EncryptedPlayerPrefs.GetInt(HeroKey(_hero, "_hp"), -1);
            if (saved < 0 || (saved == 0 && _teamRested) || _hero._hp > _hero._maxhp) {
                _hero._hp = _hero._maxhp;
            }
            _hero.idlePlay();
            updateUI();
        }

        if (_monster != null && _preparedMonster != _monster) {
            _preparedMonster = _monster;
            Monster m = _monster;
            m._currentStep = 0;
            if (m._totalSteps <= 0) {
                m._totalSteps = DEFAULT_MONSTER_STEPS;
            }
            if (m._maxturn <= 0) {
                m._maxturn = DEFAULT_MONSTER_TURNS;
            }
            m._turn = m._maxturn;
            if (m._meleeDistance <= 0) {
                m._meleeDistance = DEFAULT_MELEE_DISTANCE;
            }
            _monsterStartPos = m.transform.localPosition;
            m.idlePlay();
            _waitSetup = true;
            _setupTime = Mathf.Max(_setupTime, Time.time + INTRO_TIME);
            if (_gameState != GameState.GAME_READY) {
                _gameState = GameState.GAME_WORK;
            }
        }
    }

    void FinishSetup() {
        if (!_waitSetup || Time.time < _setupTime) {
            return;
        }
        if (_gameState != GameState.GAME_READY && _gameState != GameState.GAME_WORK) {
            return;
        }
        if (_hero == null || !_hero.isInit || _preparedHero != _hero) {
            return;
        }
        // A monster has its parameters once its maximum health is set.
        if (_monster == null || _monster._maxhp <= 0f) {
            return;
        }
        _waitSetup = false;
        LM.uiElms._descriptLabel.text = string.Empty;
        updateUI();
        EndTurn();
    }

    #endregion

    #region Board helpers

    /// <summary>
    /// Panel-local position of a cell; row 0 is at the top. Cells off the board give (0, 0).
    /// </summary>
    public virtual Vector2 tilePos(int x, int y) {
        if (x < 0 || y < 0 || x >= (int)_tilesNum.x || y >= (int)_tilesNum.y) {
            return Vector2.zero;
        }
        Transform board = LM.uiElms._board.transform;
        UITexture texture = LM.uiElms._board.GetComponent<UITexture>();
        float px = x * (_tileSize.x + _tilesMargin.x) + board.localPosition.x - texture.width / 2f + _tileSize.x / 2f + _boardPadding.x;
        float py = (_tilesNum.y - y - 1f) * (_tileSize.y + _tilesMargin.y) + board.localPosition.y - texture.height / 2f + _tileSize.y / 2f + _boardPadding.y;
        return new Vector2(px, py);
    }

    /// <summary>
    /// A new block from LevelData.blockPrefabs[prefabIndex] for the cell (x, y), waiting one cell
    /// above the top of its column. The caller puts it in the cell and lets it fall.
    /// </summary>
    public Block pushNewItem(int prefabIndex, int x, int y) {
        GameObject prefab = LM.levelData.blockPrefabs[prefabIndex];
        GameObject go = Instantiate(prefab);
        go.transform.parent = LM.uiElms._panel.transform;
        go.transform.localScale = Vector3.one;
        Vector2 top = tilePos(x, 0);
        go.transform.localPosition = new Vector3(top.x, top.y + _tileSize.y + _tilesMargin.y, 0f);

        Block b = go.GetComponent<Block>();
        b._type = PrefabColour(prefabIndex);
        b._specialType = SpecialBlock.NONE;
        b._closedType = ClosedBlock.NONE;
        b._posInBoard = new Vector2(x, y);

        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null) {
            if (string.IsNullOrEmpty(sprite.spriteName)) {
                sprite.spriteName = "Block" + b._type.ToString().ToLower();
            }
            sprite.width = (int)_tileSize.x;
            sprite.height = (int)_tileSize.y;
        }
        return b;
    }

    public List<Block> findBlocksOfType(CommonBlock type) {
        List<Block> found = new List<Block>();
        for (int i = 0; i < (int)_tilesNum.x; i++) {
            for (int j = 0; j < (int)_tilesNum.y; j++) {
                if (_tiles[i, j] != null && _tiles[i, j]._type == type) {
                    found.Add(_tiles[i, j]);
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Every block of a colour, or of any colour for NONE. With freeOnly, locked and special
    /// blocks are left out.
    /// </summary>
    public List<Block> GetAllBlocksOfType(CommonBlock type, bool freeOnly) {
        List<Block> found = new List<Block>();
        for (int i = 0; i < (int)_tilesNum.x; i++) {
            for (int j = 0; j < (int)_tilesNum.y; j++) {
                Block b = _tiles[i, j];
                if (b == null) {
                    continue;
                }
                if (type != CommonBlock.NONE && b._type != type) {
                    continue;
                }
                if (freeOnly && (b._closedType != ClosedBlock.NONE || b._specialType != SpecialBlock.NONE)) {
                    continue;
                }
                found.Add(b);
            }
        }
        return found;
    }

    /// <summary>
    /// The cell under a panel-local point, or (-1, -1).
    /// </summary>
    public Vector2 findIntersectBlock(Vector2 point) {
        for (int i = 0; i < (int)_tilesNum.x; i++) {
            for (int j = 0; j < (int)_tilesNum.y; j++) {
                if (_tiles[i, j] != null && intersectNodeToPoint(_tiles[i, j].gameObject, point)) {
                    return new Vector2(i, j);
                }
            }
        }
        return new Vector2(-1f, -1f);
    }

    /// <summary>
    /// Whether a panel-local point falls on a node: its widget's rectangle around its position, or
    /// a cell's size for a block without a widget. Hidden nodes are never hit.
    /// </summary>
    public bool intersectNodeToPoint(GameObject node, Vector2 point) {
        if (node == null || !node.activeInHierarchy) {
            return false;
        }
        Transform panel = LM.uiElms._panel.transform;
        Vector3 centre = node.transform.parent == panel ? node.transform.localPosition : panel.InverseTransformPoint(node.transform.position);

        Vector2 size;
        UIWidget widget = node.GetComponent<UIWidget>();
        if (widget != null) {
            size = new Vector2(widget.width * node.transform.localScale.x, widget.height * node.transform.localScale.y);
        } else if (node.GetComponent<Block>() != null) {
            size = _tileSize;
        } else {
            return false;
        }
        return Mathf.Abs(point.x - centre.x) <= size.x / 2f && Mathf.Abs(point.y - centre.y) <= size.y / 2f;
    }

    /// <summary>
    /// A screen point in the board panel's space, the space of tilePos and of the blocks: through
    /// the camera when there is one, else pixels from the screen's centre.
    /// </summary>
    public Vector2 screenTo2DPoint(Vector3 screenPoint) {
        Transform panel = LM.uiElms._panel.transform;
        Camera cam = Camera.main;
        Vector3 world;
        if (cam != null) {
            world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
        } else {
            world = new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0f);
        }
        Vector3 local = panel.InverseTransformPoint(world);
        return new Vector2(local.x, local.y);
    }

    public bool isBlocksMoveToAnim() {
        for (int i = 0; i < (int)_tilesNum.x; i++) {
            for (int j = 0; j < (int)_tilesNum.y; j++) {
                if (_tiles[i, j] != null && _tiles[i, j].isMoving) {
                    return true;
                }
            }
        }
        return false;
    }

    bool AnyBlockFiring() {
        for (int i = 0; i < (int)_tilesNum.x; i++) {
            for (int j = 0; j < (int)_tilesNum.y; j++) {
                if (_tiles[i, j] != null && _tiles[i, j].isFiring) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves an effect in the panel to target over time seconds after delay, and removes it soon
    /// after it arrives.
    /// </summary>
    public void MoveGameobjectToPosition(GameObject go, Vector3 target, float time, float delay) {
        StartCoroutine(MoveAndRemove(go, target, time, delay));
    }

    IEnumerator MoveAndRemove(GameObject go, Vector3 target, float time, float delay) {
        if (delay > 0f) {
            yield return new WaitForSeconds(delay);
        }
        if (go == null) {
            yield break;
        }
        Vector3 start = go.transform.localPosition;
        float t = 0f;
        while (t < 1f && go != null) {
            t += Time.deltaTime / Mathf.Max(time, 0.01f);
            go.transform.localPosition = Vector3.Lerp(start, target, t);
            yield return null;
        }
        if (go != null) {
            Destroy(go, ORB_LINGER);
        }
    }

    /// <summary>
    /// Stones the monster laid last turn crumble after the player's move: their blocks are free again.
    /// </summary>
    public void DestroyWrongBlocks() {
        for (int i = 0; i < (int)_tilesNum.x; i++) {
            for (int j = 0; j < (int)_tilesNum.y; j++) {
                Block b = _tiles[i, j];
                if (b == null || b.isBusy || b._closedType != ClosedBlock.FIXED || b._specialType != SpecialBlock.NONE) {
                    continue;
                }
                b._closedType = ClosedBlock.NONE;
                Transform stone = b.transform.Find(STONE_EFFECT);
                if (stone != null) {
                    Destroy(stone.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Locks a block with a chain, slime or stone, shown by an effect under it named as the board
    /// looks it up when the lock breaks.
    /// </summary>
    void LockBlock(Block b, ClosedBlock type) {
        GameObject prefab;
        string effect;
        AudioClip sound;
        switch (type) {
            case ClosedBlock.CHAINED:
                prefab = LM.levelData.chainPrefab;
                effect = CHAIN_EFFECT;
                sound = LM.levelData.chainStart;
                break;
            case ClosedBlock.DIRTY:
                prefab = LM.levelData.slimePrefab;
                effect = SLIME_EFFECT;
                sound = LM.levelData.slimeStart;
                break;
            default:
                prefab = LM.levelData.fixedBlockPrefab;
                effect = STONE_EFFECT;
                sound = LM.levelData.fixedStart;
                break;
        }
        b._closedType = type;
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject();
        go.name = effect;
        go.transform.parent = b.transform;
        go.transform.localPosition = new Vector3(0f, 0f, -1f);
        go.transform.localScale = Vector3.one;
        // Breaking the lock plays the effect's particles.
        if (go.GetComponentInChildren<ParticleSystem>() == null) {
            go.AddComponent<ParticleSystem>();
        }
        if (_gameState != GameState.GAME_READY) {
            PlaySfx(sound);
        }
    }

    void LockRandomBlocks(ClosedBlock type, int count) {
        List<Block> free = GetAllBlocksOfType(CommonBlock.NONE, true);
        free.RemoveAll(b => b.isBusy);
        for (int n = 0; n < count && free.Count > 0; n++) {
            int pick = Random.Range(0, free.Count);
            LockBlock(free[pick], type);
            free.RemoveAt(pick);
        }
    }

    #endregion

    #region The turn

    /// <summary>
    /// A swap spends one of the monster's turns.
    /// </summary>
    public void decreaseTurn() {
        if (_monster != null) {
            _monster._turn--;
        }
    }

    /// <summary>
    /// After the player's move has settled: the hero attacks with what the move cleared, or, if it
    /// cleared nothing, the monster takes its turn. Big moves earn a multiplier for the next attack.
    /// </summary>
    protected virtual void updatePlayerAttack() {
        if (_monster == null) {
            blockAfterAttackNum = 0;
            return;
        }
        if (_playerAction != PlayerActions.MOVING) {
            return;
        }
        comboMultiplier = 0;
        comboSoundIndex = 0;
        _playerAction = PlayerActions.IDLE;
        DestroyWrongBlocks();
        LM.uiElms._shade.transform.localPosition = _shadeShowPos;

        if (blockAfterAttackNum <= 0) {
            canUseDamageMultiplier = false;
            damageMultiplier = 1f;
            LM.uiElms.damageMultiply.SetActive(false);
            blockAfterAttackNum = 0;
            _gameState = GameState.GAME_WORK;
            MonsterTurn();
            return;
        }

        // Tiers as in the limit modes: over 15, 25, 35 and 50 blocks.
        float bonus = 0f;
        missionRecord += blockAfterAttackNum * 10;
        if (blockAfterAttackNum > 50) {
            bonus = 2f;
            missionRecord += 1000;
        } else if (blockAfterAttackNum > 35) {
            bonus = 1.5f;
            missionRecord += 500;
        } else if (blockAfterAttackNum > 25) {
            bonus = 0.8f;
            missionRecord += 300;
        } else if (blockAfterAttackNum > 15) {
            bonus = 0.5f;
            missionRecord += 100;
        }

        bool melee = _hero._name == Hero.Name.CRASHGIRL && _monster._currentStep >= _monster._totalSteps;
        float damage = melee ? _hero._meleeAttackPoint : _hero._rangeAttackPoint;
        float crit = melee ? _hero._meleeAttackCrit : _hero._rangeAttackCrit;
        int critRange = crit > 0f ? (int)(100f / crit) : 0;

        // A multiplier earned now is used by the next attack.
        if (canUseDamageMultiplier) {
            damage *= blockAfterAttackNum * damageMultiplier;
            damageMultiplier = 1f + bonus;
        } else {
            damage *= blockAfterAttackNum;
            damageMultiplier += bonus;
        }
        canUseDamageMultiplier = damageMultiplier > 1f;
        if (canUseDamageMultiplier) {
            LM.uiElms.damageMultiply.GetComponent<DamageMultiply>().damage = damageMultiplier;
            LM.uiElms.damageMultiply.SetActive(true);
        } else {
            LM.uiElms.damageMultiply.SetActive(false);
        }

        if (critRange > 0 && Random.Range(1, critRange + 1) == 1) {
            isCritical = true;
            damage *= 2f;
        }

        string blocksKey = PrefsKeys.RecordsBlocksNumber.ToString().ToLower();
        if (blockAfterAttackNum > EncryptedPlayerPrefs.GetInt(blocksKey, 0)) {
            EncryptedPlayerPrefs.SetInt(blocksKey, blockAfterAttackNum);
        }
        string damageKey = PrefsKeys.RecordsDamageNumber.ToString().ToLower();
        if ((int)damage > EncryptedPlayerPrefs.GetInt(damageKey, 0)) {
            EncryptedPlayerPrefs.SetInt(damageKey, (int)damage);
        }

        missionRecord += (int)damage;
        missionRecordScore.setNumberTo(missionRecord, 50, string.Empty, true);
        _monster._hp -= damage;
        _monsterGetDamage = damage;
        StartHeroAttack();
        blockAfterAttackNum = 0;
    }

    /// <summary>
    /// The hero plays the attack whose damage has just been taken off the monster; the monster
    /// reacts when the attack animation ends. A hero with a melee weapon strikes in melee once the
    /// monster has come all the way.
    /// </summary>
    public void StartHeroAttack() {
        // Matching and touches wait while the hero attacks.
        _gameState = GameState.GAME_WORK;
        _hero.arrowsFired = 0;
        bool melee = StrikesInMelee(_monster);
        _heroAttackPending = true;
        _heroAttackDone = false;
        _heroAttackDeadline = Time.time + ANIMATION_WAIT;
        if (melee) {
            _hero.meleeAttackPlay();
            PlayHeroSound(_hero.meleeAttackAudio);
        } else {
            _hero.rangeAttackPlay();
            PlayHeroSound(_hero.rangeAttackAudio);
        }
    }

    /// <summary>
    /// Whether the hero strikes the monster in melee: with a melee weapon, once it has come all the way.
    /// </summary>
    bool StrikesInMelee(Monster monster) {
        return !string.IsNullOrEmpty(_hero._currentMeleeAttack) && monster != null && monster._currentStep >= monster._totalSteps;
    }

    /// <summary>
    /// Shows the damage the monster took and whether it dies. In normal play a living monster
    /// then takes its turn; after a bus strike it does not.
    /// </summary>
    protected virtual void PlayMonsterDamage() {
        ShowDamage(_monster.transform.localPosition, _monsterGetDamage, isCritical ? Color.yellow : Color.green);
        isCritical = false;
        updateUI();
        if (_monster._hp <= 0f) {
            RestoreMonsterShader();
            _monster.SetAnimationSpeed(1f);
            _gameState = GameState.GAME_MONSTER_ANIMATING;
            _monster.diePlay();
            return;
        }
        if (_gameState == GameState.GAME_BUS_ANIMATING) {
            return;
        }
        MonsterTurn();
    }

    /// <summary>
    /// The monster acts when its turns run out: it uses a full power gauge, then attacks when it is
    /// next to the hero, or else shoots (if it can) or walks one step closer. A frozen monster
    /// thaws when its turns run out.
    /// </summary>
    void MonsterTurn() {
        if (_monster == null || _monster._hp <= 0f || _monster._turn > 0) {
            EndTurn();
            return;
        }
        _monster._turn = _monster._maxturn;
        if (_monster.isFrozen) {
            _monster.isFrozen = false;
        }
        if (monsterTargets) {
            UseMonsterPower();
        }

        _gameState = GameState.GAME_MONSTER_ANIMATING;
        if (_monster._currentStep >= _monster._totalSteps) {
            MonsterAttack(true);
        } else if (_monster._rangedAttackPoint > 0f && Random.Range(0, 2) == 0) {
            MonsterAttack(false);
        } else {
            MonsterWalk();
        }
    }

    void MonsterAttack(bool melee) {
        _monsterHitShown = false;
        if (melee) {
            _monster.meleeAttackPlay();
            PlayMonsterSound(_monster.meleeAttackAudio);
        } else {
            _monster.rangeAttackPlay();
            PlayMonsterSound(_monster.rangeAttackAudio);
        }
    }

    void MonsterWalk() {
        _monster.walkPlay();
        _walkFrom = _monster.transform.localPosition;
        _walkTo = StepPosition(_monster._currentStep + 1);
        _walkDuration = _monster.walkAnimDur > 0f ? _monster.walkAnimDur : 1f;
        _walkTime = 0f;
        _monsterWalking = true;
    }

    /// <summary>
    /// Where the monster stands after a number of steps: its last step leaves it its melee
    /// distance away from the hero's spot, on its own side.
    /// </summary>
    Vector3 StepPosition(int step) {
        float heroX = LM.uiElms._heroSpawnPoint.localPosition.x;
        float side = _monsterStartPos.x >= heroX ? 1f : -1f;
        float endX = heroX + side * _monster._meleeDistance;
        float t = Mathf.Clamp01((float)step / Mathf.Max(1, _monster._totalSteps));
        return new Vector3(Mathf.Lerp(_monsterStartPos.x, endX, t), _monsterStartPos.y, _monsterStartPos.z);
    }

    void StepMonsterWalk() {
        if (!_monsterWalking) {
            return;
        }
        if (_monster == null) {
            _monsterWalking = false;
            return;
        }
        _walkTime += Time.deltaTime;
        float t = Mathf.Clamp01(_walkTime / _walkDuration);
        _monster.transform.localPosition = Vector3.Lerp(_walkFrom, _walkTo, t);
        if (t < 1f) {
            return;
        }
        _monsterWalking = false;
        _monster._currentStep++;
        _monster.idlePlay();
        EndTurn();
    }

    /// <summary>
    /// A full gauge is spent on the monster's power: it chains, slimes or stones blocks, heals, or
    /// makes its next attack hit twice as hard.
    /// </summary>
    void UseMonsterPower() {
        monsterAttacks = true;
        Monster.MonsterPower power = _monster._monsterPower == Monster.MonsterPower.DAMAGE ? _monster._tempPower : _monster._monsterPower;
        int count = _monster._powerBlocksNum > 0 ? _monster._powerBlocksNum : DEFAULT_POWER_BLOCKS;
        switch (power) {
            case Monster.MonsterPower.CHAINED:
                LockRandomBlocks(ClosedBlock.CHAINED, count);
                break;
            case Monster.MonsterPower.DIRTY:
                LockRandomBlocks(ClosedBlock.DIRTY, count);
                break;
            case Monster.MonsterPower.FIXED:
                LockRandomBlocks(ClosedBlock.FIXED, count);
                break;
            case Monster.MonsterPower.HEAL:
                float heal = _monster._maxhp * 0.2f;
                _monster._hp = Mathf.Min(_monster._maxhp, _monster._hp + heal);
                ShowDamage(_monster.transform.localPosition, heal, Color.green);
                break;
            default:
                _monsterPowerBoost = true;
                break;
        }
        _monster._monsterBlockCurrent = 0f;
        LM.uiElms._monsterBlock.fillAmount = 0f;
        monsterTargets = false;
        monsterAttacks = false;
        updateUI();
    }

    void WatchMonsterGauge() {
        // In the limit modes the monster never takes turns, so it never spends its gauge.
        if (IsLimitMode() || _monster == null || _monster._monsterBlock == PowerStrike.Power.NONE || _monster._monsterBlockMax <= 0f) {
            return;
        }
        if (!monsterTargets && !monsterAttacks && _monster._monsterBlockCurrent >= _monster._monsterBlockMax) {
            monsterTargets = true;
        }
    }

    /// <summary>
    /// The monster's attack lands: on the wall while it stands, else on the hero, unless a medkit
    /// made the hero invulnerable. In the limit modes the attack is the blow-up at the end of the
    /// limit, and it ends the mission.
    /// </summary>
    void ResolveMonsterAttack(bool melee) {
        if (_monster == null || _hero == null) {
            EndTurn();
            return;
        }
        float damage = melee ? _monster._meleeAtackPoint : _monster._rangedAttackPoint;
        if (_monsterPowerBoost) {
            damage *= 2f;
            _monsterPowerBoost = false;
        }
        if (playMode == PlayMode.SURVIVAL) {
            damage *= 1f + monsterAttackIncr * SURVIVAL_RAGE;
        }
        monsterAttackIncr++;

        if (IsLimitMode()) {
            _hero._hp = 0f;
        } else if (WallStands()) {
            float hit = Mathf.Max(0f, damage - _wall._hitPoint);
            _wall._hp = Mathf.Max(0f, _wall._hp - hit);
            _wall.hpLabel.text = _wall._hp.ToString("F0");
            if (_wall._hp <= 0f && _wallCopies > 0) {
                // A copy bought for the mission stands in its place at full health.
                _wallCopies--;
                _wall._hp = _wall._maxHp;
                _wall.hpLabel.text = _wall._hp.ToString("F0");
            } else if (_wall._hp <= 0f) {
                _wall.currentSprite.enabled = false;
                PlaySfx(LM.levelData.destroyWall);
            }
            damage = 0f;
        } else if (_hero.isInvulnerable) {
            _hero.isInvulnerable = false;
            if (_hero.auraFX != null) {
                _hero.auraFX.Stop();
            }
            damage = 0f;
        } else {
            _hero._hp = Mathf.Max(0f, _hero._hp - damage);
        }

        if (damage > 0f) {
            ShowDamage(_hero.transform.localPosition, damage, Color.red);
            if (!_monsterHitShown && _hero._hp > 0f) {
                _hero.attackedPlay(true);
            }
        }
        // These two stay on the last frame of their attack; they are sent back to idle.
        if (_monster._name == Monster.Name.KAMIKAZE || _monster._name == Monster.Name.FISHERMAN) {
            _monster.idlePlay();
        }
        updateUI();

        if (_hero._hp <= 0f) {
            HeroDies();
            return;
        }
        EndTurn();
    }

    /// <summary>
    /// The turn is over: the shade lifts and the player may move.
    /// </summary>
    void EndTurn() {
        blockAfterAttackNum = 0;
        LM.uiElms._shade.transform.localPosition = _shadeHidePos;
        _gameState = GameState.GAME_PLAYING;
    }

    void HeroDies() {
        _hero._hp = 0f;
        _hero.isDead = true;
        _hero.isDying = true;
        _gameState = GameState.GAME_MONSTER_ANIMATING;
        _heroDiePending = true;
        _heroDieDone = false;
        _heroDieDeadline = Time.time + ANIMATION_WAIT;
        _hero.diePlay();
    }

    /// <summary>
    /// The fallen hero leaves and the next one in the team comes in; with none left (or in a limit
    /// mode) the mission is lost.
    /// </summary>
    void ResolveHeroDeath() {
        _hero.isDying = false;
        SetHeroQueueState(_hero, HeroQueue.State.DEAD);
        if (IsLimitMode()) {
            FinishLevel(false);
            return;
        }
        Hero next = NextAliveHero(_hero);
        if (next == null) {
            FinishLevel(false);
            return;
        }
        // The fallen hero goes to its tombstone off the field; it stays in the scene for the
        // mission's result.
        _hero.hidePlay();
        _hero.transform.localPosition = LM.uiElms._heroSpawnPoint.localPosition + OFF_FIELD;
        BringHero(next);
    }

    void SetHeroQueueState(Hero hero, HeroQueue.State state) {
        int index = team.IndexOf(hero);
        if (index >= 0 && index < heroesQueue.Count) {
            heroesQueue[index].state = state;
        }
    }

    /// <summary>
    /// The monster is dead: the hero gets experience and a kill, and the next monster comes, or the
    /// mission is won. Survival goes on wave after wave.
    /// </summary>
    void OnMonsterKilled() {
        Monster dead = _monster;
        _monsterWalking = false;
        monsterTargets = false;
        monsterAttacks = false;
        _monsterPowerBoost = false;

        if (_hero != null) {
            _hero.currentExp += Mathf.RoundToInt(dead._maxhp / 2f);
            string killsKey = HeroKey(_hero, "_kills");
            EncryptedPlayerPrefs.SetInt(killsKey, EncryptedPlayerPrefs.GetInt(killsKey, 0) + 1);
            // The weapon that struck last gets the kill too.
            string weaponKills = (StrikesInMelee(dead) ? _hero.weaponMelee : _hero.weaponRange) + generalManager.kills;
            EncryptedPlayerPrefs.SetInt(weaponKills, EncryptedPlayerPrefs.GetInt(weaponKills, 0) + 1);
        }
        missionRecord += 100 * Mathf.Max(1, dead._rank);
        missionRecordScore.setNumberTo(missionRecord, 50, string.Empty, true);
        dead.gameObject.SetActive(false);

        if (playMode == PlayMode.SURVIVAL) {
            _survivalKills++;
            SaveSurvivalRecord();
            _currentStage++;
            monsterIdSurvival = SurvivalMonsterId(_currentStage - 1);
            monsterRankSurvival = 1 + (_currentStage - 1) / SURVIVAL_WAVES_PER_RANK;
            zIndexMonster -= 0.01f;
            SpawnNextMonster();
            return;
        }

        for (int i = 0; i < monstersQueue.Count; i++) {
            if (monstersQueue[i].order == _currentStage) {
                monstersQueue[i].state = MonsterQueue.State.DEAD;
            }
        }
        _monsters.Remove(dead);
        Destroy(dead.gameObject);

        if (IsLimitMode() || _currentStage >= levelContainer.enemies.Length) {
            FinishLevel(true);
            return;
        }
        _currentStage++;
        zIndexMonster -= 0.01f;
        SpawnNextMonster();
    }

    void SpawnNextMonster() {
        _gameState = GameState.GAME_WORK;
        LM.uiElms._shade.transform.localPosition = _shadeShowPos;
        LM.uiElms._stageLabel.text = StageText();
        StartCoroutine(SpawnMonsterLater(NEXT_MONSTER_DELAY));
    }

    IEnumerator SpawnMonsterLater(float delay) {
        yield return new WaitForSeconds(delay);
        if (!_gameEnd) {
            createMonster(_currentStage - 1);
        }
    }

    /// <summary>
    /// Brings the level's enemy number index (from 0) out of the hatch.
    /// </summary>
    protected virtual GameObject createMonster(int index) {
        LevelCollection.Enemy enemy = levelContainer.enemies[Mathf.Clamp(index, 0, levelContainer.enemies.Length - 1)];
        monsterAttacks = false;
        monsterTargets = false;
        monsterAttackIncr = 0;
        LM.uiElms._monsterBlock.fillAmount = 0f;

        GameObject go = (GameObject)Instantiate(Resources.Load(ENEMY_PREFABS + enemy.PrefabName));
        go.transform.parent = LM.uiElms._panelCharacters.transform;
        go.transform.localPosition = LM.uiElms._monsterSpawnPoint.localPosition + new Vector3(0f, 0f, zIndexMonster);
        go.transform.localScale = Vector3.one;
        go.GetComponent<Renderer>().material.renderQueue = 3001;

        _monster = go.GetComponent<Monster>();
        _monster._name = enemy.Name;
        _monster.enemy = enemy;
        _monster.startInit = true;
        _monster.Finish = OnFinishedMonsterAnim;
        _monster.Started = OnStartedMonsterAnim;
        _monster.EventDone = OnEventMonsterAnim;
        _monster.entryPlay();
        if (!isLevelStarted) {
            LM.uiElms._hatch.SetBool(HATCH_OPEN, true);
            isLevelStarted = true;
        }
        _monsters.Add(_monster);
        if (_monster.talkAudio != null && _monster.talkAudio.Length > 0 && _monster.talkAudio[0] != null) {
            StartCoroutine(_monster.PlaySingleShotDelayed(_monster.talkAudio[0], _currentStage <= 1 ? 1f : 0f));
        }
        LM.uiElms._stageLabel.text = StageText();
        return go;
    }

    /// <summary>
    /// Puts the monster's normal look back (after a freeze), as before it dies.
    /// </summary>
    public void RestoreMonsterShader() {
        if (_monster == null) {
            return;
        }
        Renderer r = _monster.GetComponent<Renderer>();
        if (r != null) {
            r.sharedMaterial.shader = Shader.Find(MONSTER_SHADER);
        }
    }

    /// <summary>
    /// The limit modes' extra time or moves (their amounts are the special mode's); here the sound.
    /// </summary>
    protected virtual void RestoreLimitPoints() {
        PlaySfx(LM.levelData.medkitUse);
        updateUI();
    }

    /// <summary>
    /// Brings the last hero back with reviveValue percent of full health and goes on with the
    /// mission (after a loss, from the mission-end popup).
    /// </summary>
    public virtual void ResurrectHero(int reviveValue) {
        if (_hero == null) {
            return;
        }
        _gameEnd = false;
        isLevelWon = false;
        _heroDiePending = false;
        _hero.gameObject.SetActive(true);
        _hero.isDead = false;
        _hero.isDying = false;
        _hero._hp = Mathf.Clamp(_hero._maxhp * reviveValue / 100f, 1f, _hero._maxhp);
        SetHeroQueueState(_hero, HeroQueue.State.NORMAL);
        _hero.idlePlay();
        if (_monster != null && _monster._hp > 0f) {
            // The monster that won gives the revived hero a full round of turns.
            _monster._turn = _monster._maxturn;
        }
        updateUI();
        EndTurn();
    }

    bool IsLimitMode() {
        return playMode == PlayMode.TIME_LIMIT || playMode == PlayMode.MOVE_LIMIT;
    }

    bool WallStands() {
        return _wall != null && _wall.currentSprite != null && _wall.currentSprite.enabled && _wall._hp > 0f;
    }

    #endregion

    #region Animation callbacks

    /// <summary>
    /// The wait for an attack counts from the moment its animation really starts.
    /// </summary>
    public void OnStartedHeroAnim(string type) {
        if (_hero != null && _heroAttackPending && (type == _hero._currentRangeAttack || type == _hero._currentMeleeAttack)) {
            _heroAttackDeadline = Time.time + ANIMATION_WAIT;
        }
    }

    public void OnFinishedHeroAnim(string type) {
        if (_hero == null) {
            return;
        }
        if (_heroAttackPending && (type == _hero._currentRangeAttack || type == _hero._currentMeleeAttack)) {
            _heroAttackDone = true;
        }
        if (_heroDiePending && type == _hero.DIE_ANIM) {
            _heroDieDone = true;
        }
    }

    /// <summary>
    /// Keyed events of an attack are its shots (the autocrossbow fires three).
    /// </summary>
    public void OnEventHeroAnim(string type, string state) {
        if (_hero != null && _heroAttackPending && _hero.arrowsFired < _hero.totalArrows) {
            _hero.arrowsFired++;
            if (_hero.arrowsFired > 1) {
                PlayHeroSound(_hero.rangeAttackAudio);
            }
        }
    }

    public void OnStartedMonsterAnim(string type) {
        if (type == MONSTER_MELEE || type == MONSTER_RANGED) {
            _monsterAttackPending = true;
            _monsterAttackDone = false;
            _monsterAttackMelee = type == MONSTER_MELEE;
            _monsterAttackDeadline = Time.time + ANIMATION_WAIT;
        } else if (type == MONSTER_DIE) {
            _monsterDiePending = true;
            _monsterDieDone = false;
            _monsterDieDeadline = Time.time + ANIMATION_WAIT;
        }
    }

    public void OnFinishedMonsterAnim(string type) {
        if (_monsterAttackPending && (type == MONSTER_MELEE || type == MONSTER_RANGED)) {
            _monsterAttackDone = true;
        } else if (_monsterDiePending && type == MONSTER_DIE) {
            _monsterDieDone = true;
        }
    }

    /// <summary>
    /// A keyed event in the monster's attack is the moment it hits: the hero flinches then.
    /// </summary>
    public void OnEventMonsterAnim(string type, string state) {
        if (_monsterAttackPending && !_monsterHitShown && _hero != null && !IsLimitMode() && !WallStands() && !_hero.isInvulnerable) {
            _monsterHitShown = true;
            _hero.attackedPlay(true);
        }
    }

    public void OnStartedBusAnim(string type) {
        if (_bus == null || type != _bus._currenAttack) {
            return;
        }
        _busStrikePending = true;
        _busStrikeDone = false;
        _busStrikeDeadline = Time.time + ANIMATION_WAIT;
        PlayBusSound(StrikeSound(type));
    }

    public void OnFinishedBusAnim(string type) {
        if (_busStrikePending && _bus != null && type == _bus._currenAttack) {
            _busStrikeDone = true;
        }
    }

    /// <summary>
    /// A keyed event in a strike is a hit: the monster reels under it.
    /// </summary>
    public void OnEventBusAnim(string type, string state) {
        if (_busStrikePending && _monster != null && _monster._hp > 0f && state != null && state.ToLower() != Bus.MEDKIT) {
            _monster.attackedPlay(false, true);
        }
    }

    /// <summary>
    /// Ends what the animations started, once they have played out (or their time is up). It runs in
    /// Update, outside the animation callbacks.
    /// </summary>
    void ResolveAnimations() {
        if (_heroAttackPending && (_heroAttackDone || Time.time > _heroAttackDeadline)) {
            _heroAttackPending = false;
            if (_monster != null) {
                _monster.attackedPlay(true);
                PlayMonsterDamage();
            } else {
                EndTurn();
            }
        }
        if (_busStrikePending && (_busStrikeDone || Time.time > _busStrikeDeadline)) {
            _busStrikePending = false;
            ApplyBusStrike();
        }
        if (_monsterAttackPending && (_monsterAttackDone || Time.time > _monsterAttackDeadline)) {
            _monsterAttackPending = false;
            ResolveMonsterAttack(_monsterAttackMelee);
        }
        if (_monsterDiePending && (_monsterDieDone || Time.time > _monsterDieDeadline)) {
            _monsterDiePending = false;
            if (_monster != null && _monster._hp <= 0f) {
                OnMonsterKilled();
            }
        }
        if (_heroDiePending && (_heroDieDone || Time.time > _heroDieDeadline)) {
            _heroDiePending = false;
            ResolveHeroDeath();
        }
    }

    /// <summary>
    /// The strike's effect: damage (the icethrower also freezes the monster for some moves), or the
    /// medkit's healing and shield (extra time or moves in the limit modes). Then the bus drives
    /// back and play goes on.
    /// </summary>
    void ApplyBusStrike() {
        if (_bus == null) {
            return;
        }
        string attack = _bus._currenAttack == null ? string.Empty : _bus._currenAttack.ToLower();
        float damage = 0f;
        if (attack == Bus.MINIGUN) {
            damage = _bus._minigunAttackPoint;
        } else if (attack == Bus.FLAMETHROWER) {
            damage = _bus._flamethrowerAttackPoint;
        } else if (attack == Bus.LAUNCHER) {
            damage = _bus._launcherAttackPoint;
            PlayBusSound(_bus.missileExplode);
        } else if (attack == Bus.ICETHROWER) {
            damage = _bus._icethrowerAttackPoint;
            if (_monster != null && _monster._hp > 0f) {
                _monster.isFrozen = true;
                _monster._turn += _bus.freezeMoves;
            }
        } else if (attack == Bus.MEDKIT) {
            PlayBusSound(_bus.medkitUseAudio);
            if (IsLimitMode()) {
                RestoreLimitPoints();
            } else if (_hero != null) {
                _hero._hp = Mathf.Min(_hero._maxhp, _hero._hp + _bus._medkitHealPoint);
                ShowDamage(_hero.transform.localPosition, _bus._medkitHealPoint, Color.green);
                if (_bus.invulnarablityAllow) {
                    _hero.isInvulnerable = true;
                    if (_hero.auraFX != null) {
                        _hero.auraFX.Play();
                    }
                }
            }
        }

        StartCoroutine(DriveBusHome());

        if (damage > 0f && _monster != null && _monster._hp > 0f) {
            _monster._hp -= damage;
            _monsterGetDamage = damage;
            _monster.attackedPlay(true, true);
            PlayMonsterDamage();
        }
        updateUI();
        if (_gameState == GameState.GAME_BUS_ANIMATING) {
            EndTurn();
        }
    }

    IEnumerator DriveBusHome() {
        Transform bus = _bus.transform;
        Vector3 start = bus.localPosition;
        float t = 0f;
        while (t < 1f) {
            t += Time.deltaTime / BUS_RETURN_TIME;
            bus.localPosition = Vector3.Lerp(start, _busHomePos, t);
            yield return null;
        }
        _bus.audio.loop = false;
        _bus.audio.Stop();
        _bus.isBusy = false;
    }

    AudioClip StrikeSound(string attack) {
        switch (attack.ToLower()) {
            case Bus.MINIGUN:
                return _bus.minigunAudio;
            case Bus.FLAMETHROWER:
                return _bus.flamethrowerAudio;
            case Bus.ICETHROWER:
                return _bus.icethrowerAudio;
            case Bus.LAUNCHER:
                return _bus.missileLaunchAudio;
            case Bus.MEDKIT:
                return _bus.medkitThrowAudio;
        }
        return null;
    }

    #endregion

    #region Interface

    public void updateUI() {
        UIElements ui = LM.uiElms;
        if (_hero != null) {
            ui._heroHpLabel.setNumberTo(Mathf.Max(0, Mathf.CeilToInt(_hero._hp)));
            ui._UI_PlayerHP.fillAmount = _hero._maxhp > 0f ? Mathf.Clamp01(_hero._hp / _hero._maxhp) : 0f;
        }
        if (_monster != null) {
            ui._monsterHpLabel.setNumberTo(Mathf.Max(0, Mathf.CeilToInt(_monster._hp)));
            ui._UI_MonsterHP.fillAmount = _monster._maxhp > 0f ? Mathf.Clamp01(_monster._hp / _monster._maxhp) : 0f;
        }
        ui._stageLabel.text = StageText();
        if (_wall != null && _wall.currentSprite != null) {
            _wall.hpLabel.text = _wall._hp.ToString("F0");
        }
    }

    /// <summary>
    /// "2/3" for the second of three monsters; the wave number in survival.
    /// </summary>
    string StageText() {
        if (playMode == PlayMode.SURVIVAL) {
            return _currentStage.ToString();
        }
        int total = IsLimitMode() ? 1 : levelContainer.enemies.Length;
        return Mathf.Min(_currentStage, total) + "/" + total;
    }

    void ShowDamage(Vector3 at, float amount, Color color) {
        Object prefab = Resources.Load(DAMAGE_LABEL_PREFAB);
        if (prefab == null || GameObject.Find(DAMAGE_LABEL_PANEL) == null) {
            return;
        }
        GameObject label = (GameObject)Instantiate(prefab);
        label.GetComponent<DamageLabel>().go(Mathf.RoundToInt(amount).ToString(), LM.uiElms._panelCharacters, new Vector2(at.x, at.y + 100f), color);
    }

    void PlaySfx(AudioClip clip) {
        if (clip != null) {
            LM.PlaySingleShot(clip);
        }
    }

    void PlayHeroSound(AudioClip clip) {
        if (clip != null && _hero.audio != null) {
            _hero.PlaySingleShot(clip);
        }
    }

    void PlayMonsterSound(AudioClip clip) {
        if (clip != null && _monster.audio != null) {
            _monster.PlaySingleShot(clip);
        }
    }

    void PlayBusSound(AudioClip clip) {
        if (clip != null && _bus.audio != null) {
            _bus.PlaySingleShot(clip);
        }
    }

    /// <summary>
    /// The pause button (and the back key): opens the pause popup while nothing else is open.
    /// </summary>
    public void OnPauseButtonClick() {
        if (_gameEnd || LM.popupContainer.current != PopupsContainer.PopupType.NONE) {
            return;
        }
        PlaySfx(LM.levelData.buttonClick);
        LM.popupContainer.pausePopup.show = true;
    }

    #endregion

    #region Mission end

    /// <summary>
    /// Stops the board and, after a moment, shows the mission's result. A won mission opens the next
    /// one on the map and keeps its best score.
    /// </summary>
    void FinishLevel(bool won) {
        if (_gameEnd) {
            return;
        }
        _gameEnd = true;
        isLevelWon = won;
        startCounter = false;
        _gameState = GameState.GAME_WORK;
        LM.uiElms._shade.transform.localPosition = _shadeShowPos;
        LM.uiElms.damageMultiply.SetActive(false);

        if (won && playMode != PlayMode.SURVIVAL && LM.currentLevel > EncryptedPlayerPrefs.GetInt(EPPrefs.SEASON_LEVEL, 0)) {
            EncryptedPlayerPrefs.SetInt(EPPrefs.SEASON_LEVEL, LM.currentLevel);
            EncryptedPlayerPrefs.SetInt("achievements_recheck", 1);
        }
        // A mission's best score counts when it is won; survival always ends in defeat and keeps
        // its best score as well.
        if (won || playMode == PlayMode.SURVIVAL) {
            string scoreKey = LM.LEVEL_KEY + LM.currentLevel;
            if (missionRecord > EncryptedPlayerPrefs.GetInt(scoreKey, 0)) {
                EncryptedPlayerPrefs.SetInt(scoreKey, missionRecord);
            }
        }
        if (playMode == PlayMode.SURVIVAL) {
            SaveSurvivalRecord();
        }
        SaveHeroHealth();
        StartCoroutine(ShowGameEnd(GAME_END_DELAY));
    }

    /// <summary>
    /// The result popup keeps the heroes' experience and the gold when the player goes on to the
    /// map; without one, this does and goes back at once.
    /// </summary>
    IEnumerator ShowGameEnd(float delay) {
        yield return new WaitForSeconds(delay);
        GameEndPopup popup = LM.popupContainer.gameEndPopup;
        if (popup == null) {
            PlaySfx(isLevelWon ? LM.levelData.missionWon : LM.levelData.missionFailed);
            SaveHeroExperience();
            SaveParamsBeforeExit();
            yield break;
        }
        popup.mgs = this;
        popup.show = true;
    }

    /// <summary>
    /// The survival record is the most waves beaten in one run.
    /// </summary>
    void SaveSurvivalRecord() {
        if (_survivalKills > EncryptedPlayerPrefs.GetInt(EPPrefs.SURVIVAL_RECORD, 0)) {
            EncryptedPlayerPrefs.SetInt(EPPrefs.SURVIVAL_RECORD, _survivalKills);
        }
    }

    /// <summary>
    /// The health each hero who fought is left with (0 for the fallen) is kept for the map, where
    /// it recovers.
    /// </summary>
    void SaveHeroHealth() {
        for (int i = 0; i < team.Count; i++) {
            Hero hero = team[i];
            if (hero.isInit) {
                EncryptedPlayerPrefs.SetInt(HeroKey(hero, "_hp"), Mathf.Max(0, Mathf.CeilToInt(hero._hp)));
                // A hurt hero heals back over the map's restore time, in proportion to the health lost.
                float lost = hero._maxhp > 0f ? 1f - Mathf.Clamp01(hero._hp / hero._maxhp) : 0f;
                EncryptedPlayerPrefs.SetString(HeroKey(hero, "_restore_time"), System.DateTime.Now.AddMinutes(lost * LM.hpRestoreMins).ToString());
            }
        }
    }

    /// <summary>
    /// Each hero who fought keeps all the experience earned on a win, a tenth of it otherwise, and
    /// ranks up with it. Runs once.
    /// </summary>
    void SaveHeroExperience() {
        if (_experienceSaved) {
            return;
        }
        _experienceSaved = true;
        for (int i = 0; i < team.Count; i++) {
            Hero hero = team[i];
            if (!hero.isInit) {
                continue;
            }
            int gained = isLevelWon ? hero.currentExp : hero.currentExp * 10 / 100;
            int exp = EncryptedPlayerPrefs.GetInt(HeroKey(hero, "_exp"), 0) + gained;
            int rank = Mathf.Max(EncryptedPlayerPrefs.GetInt(HeroKey(hero, "_rank"), 1), Hero.GetRankByExperience(exp));
            EncryptedPlayerPrefs.SetInt(HeroKey(hero, "_exp"), exp);
            EncryptedPlayerPrefs.SetInt(HeroKey(hero, "_rank"), rank);
        }
    }

    /// <summary>
    /// Leaving the mission from the pause popup: what the heroes have gained so far (as on a loss)
    /// and their health are kept, then the map is loaded. After the mission's end the result
    /// popup has kept the experience already.
    /// </summary>
    public void SaveParamsBeforeExit() {
        SaveHeroHealth();
        // The wall copies served this mission only; the next one's page sells them again.
        EncryptedPlayerPrefs.SetInt("WALL_COUNT", 0);
        if (!_gameEnd) {
            SaveHeroExperience();
        }
        if (playMode == PlayMode.SURVIVAL) {
            SaveSurvivalRecord();
        }
        Application.LoadLevel(GameManager.sceneData[SceneItem.WORLD_MAP]);
    }

    #endregion
}
