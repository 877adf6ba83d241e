// The game scene: the match-3 board, the hero team, the monster, the bus and its strikes, the
// wall, the mission's popups, and the prefabs the mission loads by path.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Spine;

public static partial class Scenes
{
    // Prefabs of the mission. The enemy prefabs are loaded by MainGameSystem from
    // "Prefabs/Enemies/" + the level's PrefabName, the damage label from its own path; the
    // others are the assets the scene's scripts hold (block pieces, effects, list rows).
    const string EnemyPrefabs = "Prefabs/Enemies/";
    const string DamageLabelPrefab = "Prefabs/DamageLabel";
    const string BlockPrefabs = "Prefabs/Blocks/";
    const string OrbPrefab = "Prefabs/Effects/Orb";
    const string SparkPrefab = "Prefabs/Effects/Spark";
    const string PlayerRecordPrefab = "Prefabs/UI/PlayerRecord";

    // The block colours in LevelData.blockPrefabs order.
    static readonly MainGameSystem.CommonBlock[] BlockColours = {
        MainGameSystem.CommonBlock.GREEN, MainGameSystem.CommonBlock.RED, MainGameSystem.CommonBlock.ORANGE,
        MainGameSystem.CommonBlock.BLUE, MainGameSystem.CommonBlock.PURPLE
    };

    static readonly KeyValuePair<string, Monster.Name>[] Enemies = {
        new KeyValuePair<string, Monster.Name>("Basic", Monster.Name.BASIC),
        new KeyValuePair<string, Monster.Name>("Student", Monster.Name.STUDENT),
        new KeyValuePair<string, Monster.Name>("Cop", Monster.Name.COP),
        new KeyValuePair<string, Monster.Name>("Butcher", Monster.Name.BUTCHER)
    };

    /// <summary>
    /// Runs from Scenes.RegisterGame while Scenes.Start sets up a fresh player, before any scene
    /// starts. It maps each asset path to a factory that builds that object, then ties BuildGame to
    /// the game scene's name. The paths are the same strings that BuildGame, LevelDataObject and
    /// GameEndPopupObject later pass to Resources.Load.
    /// </summary>
    static partial void RegisterGameScene() {
        foreach (MainGameSystem.CommonBlock colour in BlockColours) {
            // Each lambda captures its own copy of the colour, so each registered path builds its
            // own colour's block.
            MainGameSystem.CommonBlock c = colour;
            // Gives a path such as GREEN to Title("GREEN") = "Green" to "Prefabs/Blocks/Green".
            // LevelDataObject builds the path with the same Title call, so both sides always
            // agree.
            PlayerLoop.RegisterPrefab(BlockPrefabs + Title(c.ToString()), () => BlockPrefab(c, MainGameSystem.SpecialBlock.NONE));
        }
        // The specials have colour NONE; BlockPrefab names them from the special's enum name
        // instead, for example MATCHED_4_HOR gives "BlockMatched_4_hor".
        PlayerLoop.RegisterPrefab(BlockPrefabs + "LineHorizontal", () => BlockPrefab(MainGameSystem.CommonBlock.NONE, MainGameSystem.SpecialBlock.MATCHED_4_HOR));
        PlayerLoop.RegisterPrefab(BlockPrefabs + "LineVertical", () => BlockPrefab(MainGameSystem.CommonBlock.NONE, MainGameSystem.SpecialBlock.MATCHED_4_VER));
        PlayerLoop.RegisterPrefab(BlockPrefabs + "ColourBomb", () => BlockPrefab(MainGameSystem.CommonBlock.NONE, MainGameSystem.SpecialBlock.MATCHED_5));
        PlayerLoop.RegisterPrefab(BlockPrefabs + "Cross", () => BlockPrefab(MainGameSystem.CommonBlock.NONE, MainGameSystem.SpecialBlock.MATCHED_CROSS));
        // The three locks share one factory; the kind string gives both the object's name and its
        // lowercase sprite name.
        PlayerLoop.RegisterPrefab(BlockPrefabs + "Chain", () => LockPrefab("Chain"));
        PlayerLoop.RegisterPrefab(BlockPrefabs + "Slime", () => LockPrefab("Slime"));
        PlayerLoop.RegisterPrefab(BlockPrefabs + "Stone", () => LockPrefab("Stone"));
        // The two effects and the two list rows have no parameters, so their factories are passed
        // directly as method groups.
        PlayerLoop.RegisterPrefab(OrbPrefab, OrbEffect);
        PlayerLoop.RegisterPrefab(SparkPrefab, SparkEffect);
        PlayerLoop.RegisterPrefab(DamageLabelPrefab, DamageLabelRow);
        PlayerLoop.RegisterPrefab(PlayerRecordPrefab, PlayerRecordRow);
        foreach (KeyValuePair<string, Monster.Name> enemy in Enemies) {
            // Same per-iteration copy as the colours, so each enemy path keeps its own key and
            // Monster.Name.
            KeyValuePair<string, Monster.Name> e = enemy;
            // For example, "Cop" registers "Prefabs/Enemies/Cop", which builds a COP monster whose
            // talk clip is loaded from "Audio/CopTalk".
            PlayerLoop.RegisterPrefab(EnemyPrefabs + e.Key, () => EnemyPrefab(e.Key, e.Value));
        }
        // The scene is registered under the name GameManager.sceneData holds for SceneItem.GAME,
        // so the scene is found under that name.
        PlayerLoop.RegisterScene(GameManager.sceneData[SceneItem.GAME], BuildGame);
    }

    // ---- the scene -------------------------------------------------------------------------

    static void BuildGame() {
        // One world unit is one screen pixel: the view is as many units high as the screen has pixels.
        Camera("Main Camera").orthographicSize = Screen.height / 2f;
        // Root of the UI tree. Child parents with SetParent(..., false), so every localPosition
        // set below is relative to the parent it names.
        GameObject root = new GameObject("UI Root");

        GameSystem_3Match game = new GameObject("GameSystem").AddComponent<GameSystem_3Match>();
        UIElements ui = Child<UIElements>(root, "UIElements");

        // The board: the panel holds the board texture, the shade over it between moves, and the
        // blocks. The board texture takes its size from the cells when the mission starts; the
        // shade covers that same area.
        GameObject panel = Child(root, "BoardPanel");
        GameObject board = Child(panel, "Board");
        board.AddComponent<UITexture>();
        // x = 300 puts the board to the right of the characters' field, whose spawn points are all
        // at negative x.
        board.transform.localPosition = new Vector3(300f, 0f, 0f);
        GameObject shade = Child(panel, "Shade");
        UISprite shadeSprite = shade.AddComponent<UISprite>();
        shadeSprite.spriteName = "shade";
        // The width is two paddings, all the tiles, and one margin between each neighbouring pair.
        // For example, padding 10, 8 tiles of 70 and margin 5 give 20 + 560 + 35 = 615. The height
        // uses the same formula on the y parts.
        shadeSprite.width = Mathf.RoundToInt(2f * game._boardPadding.x + game._tilesNum.x * game._tileSize.x + (game._tilesNum.x - 1f) * game._tilesMargin.x);
        shadeSprite.height = Mathf.RoundToInt(2f * game._boardPadding.y + game._tilesNum.y * game._tileSize.y + (game._tilesNum.y - 1f) * game._tilesMargin.y);
        shade.transform.localPosition = board.transform.localPosition;
        // UIElements holds every reference the game scripts use; the objects are created only here
        // and handed over through these fields.
        ui._panel = panel;
        ui._board = board;
        ui._shade = shade;

        // The characters' field: spawn points, the heroes, the bus, the wall. Damage numbers go
        // to PVP_Panel, which lies over the field in the same space.
        GameObject field = Child(root, "Characters");
        field.AddComponent<CharactersArea>();
        ui._panelCharacters = field;
        ui._heroSpawnPoint = Child(field, "HeroSpawn").transform;
        // Along y = 40 the order from left to right is hero at -420, wall at -300, kamikaze at
        // -200 and monster at -60.
        ui._heroSpawnPoint.localPosition = new Vector3(-420f, 40f, 0f);
        ui._monsterSpawnPoint = Child(field, "MonsterSpawn").transform;
        ui._monsterSpawnPoint.localPosition = new Vector3(-60f, 40f, 0f);
        ui._kamikazeSpawnPoint = Child(field, "KamikazeSpawn").transform;
        ui._kamikazeSpawnPoint.localPosition = new Vector3(-200f, 40f, 0f);
        // One hero object for each team member, named by its enum value: BOB, HUNTER, CRASHGIRL.
        foreach (Hero.Name name in new Hero.Name[] { Hero.Name.BOB, Hero.Name.HUNTER, Hero.Name.CRASHGIRL }) {
            HeroObject(field, name);
        }
        // The bus starts at x = -1000, far to the left of the hero spawn at -420 and below the
        // spawn line at y = -32.
        BusObject(field, new Vector3(-1000f, -32f, 0f));
        WallObject(field, new Vector3(-300f, 40f, 0f));
        Child(root, "PVP_Panel");
        ui._hatch = Child<Animator>(field, "Hatch");
        // Hatch and monster spawn are both children of the field, so copying the local position
        // puts the hatch exactly where the monster appears.
        ui._hatch.transform.localPosition = ui._monsterSpawnPoint.localPosition;

        HeadUpDisplay(root, ui);
        PowerStrikes(root, ui);
        ui.orbCenter = (GameObject)Resources.Load(OrbPrefab);
        ui.sparkCenter = (GameObject)Resources.Load(SparkPrefab);

        LevelDataObject(root);
        Popups(root);
        new GameObject("FacebookHandlerGame").AddComponent<FacebookHandlerGame>();
    }

    /// <summary>The hero's and the monster's bars, names and ranks, the queues, the mission's
    /// labels, the monster's gauge and power, and the damage multiplier.</summary>
    static void HeadUpDisplay(GameObject root, UIElements ui) {
        // Every HUD group below is a child of this object and is placed relative to it.
        GameObject hud = Child(root, "HUD");

        GameObject hero = Child(hud, "HeroBar");
        hero.transform.localPosition = new Vector3(-560f, 300f, 0f);
        ui._UI_PlayerAvatarBack = Sprite(hero, "AvatarBack", "avatar_back");
        // The avatars start with an empty sprite name; only the back and HP bar sprites are set
        // here.
        ui._UI_PlayerAvatar = Sprite(hero, "Avatar", "");
        ui._UI_PlayerHP = Sprite(hero, "HP", "hp_bar");
        ui._PlayerName = Label(hero, "Name", "");
        // Number puts both a UILabel and a NumberLabel on the same child and returns the
        // NumberLabel.
        ui._heroHpLabel = Number(hero, "HPLabel");
        ui._heroRankLabel = Number(hero, "Rank");

        GameObject monster = Child(hud, "MonsterBar");
        monster.transform.localPosition = new Vector3(-100f, 300f, 0f);
        ui._UI_MonsterAvatarBack = Sprite(monster, "AvatarBack", "avatar_back");
        ui._UI_MonsterAvatar = Sprite(monster, "Avatar", "");
        ui._UI_MonsterHP = Sprite(monster, "HP", "hp_bar");
        ui._MonsterName = Label(monster, "Name", "");
        ui._monsterHpLabel = Number(monster, "HPLabel");
        ui._monsterRankLabel = Number(monster, "Rank");

        ui._stageLabel = Label(hud, "Stage", "");
        ui._stageLabel.transform.localPosition = new Vector3(-330f, 250f, 0f);
        ui._scoreLabel = Number(hud, "Score");
        ui._scoreLabel.transform.localPosition = new Vector3(-330f, 210f, 0f);
        ui._descriptLabel = Label(hud, "Description", "");
        // The description label gets an Animator on its own object, beside the label.
        ui._descriptLabel.gameObject.AddComponent<Animator>();
        ui._descriptLabel.transform.localPosition = new Vector3(-330f, 150f, 0f);
        // The limit modes' clock or move count; it slides down into view when such a mission starts.
        ui._tabletLabel = Label(hud, "Tablet", "");
        ui._tabletLabel.transform.localPosition = new Vector3(0f, 600f, 0f);

        // The monster's gauge (its block colour, with a label sprite looked up by name) and its power.
        GameObject gauge = Child(hud, "MonsterGauge");
        gauge.transform.localPosition = new Vector3(-60f, 190f, 0f);
        ui._monsterBlock = Sprite(gauge, "MonsterBlock", "");
        Sprite(gauge, "Label", "");
        // The gauge and the power start inactive.
        gauge.SetActive(false);
        GameObject power = Child(hud, "MonsterPower");
        power.transform.localPosition = new Vector3(10f, 190f, 0f);
        ui._monsterPower = Sprite(power, "Power", "");
        power.SetActive(false);

        // The team and the level's enemies, in order from 1.
        GameObject heroes = Child(hud, "HeroQueue");
        heroes.transform.localPosition = new Vector3(-560f, 230f, 0f);
        // The three slots get order 1 to 3 and sit 50 apart: x = 0, 50, 100 from the queue's
        // origin at -560.
        for (int i = 1; i <= 3; i++) {
            HeroQueue q = Child<HeroQueue>(heroes, "Hero" + i);
            q.order = i;
            q.transform.localPosition = new Vector3(50f * (i - 1), 0f, 0f);
            q.back = Sprite(q.gameObject, "Back", "queue_back");
            q.hero = Sprite(q.gameObject, "Hero", "");
            q.cross = Sprite(q.gameObject, "Cross", "queue_cross");
        }
        GameObject monsters = Child(hud, "MonsterQueue");
        monsters.transform.localPosition = new Vector3(-200f, 230f, 0f);
        // Same layout as the hero queue, starting from x = -200.
        for (int i = 1; i <= 3; i++) {
            MonsterQueue q = Child<MonsterQueue>(monsters, "Monster" + i);
            q.order = i;
            q.transform.localPosition = new Vector3(50f * (i - 1), 0f, 0f);
            q.back = Sprite(q.gameObject, "Back", "queue_back");
            q.monster = Sprite(q.gameObject, "Monster", "");
            q.cross = Sprite(q.gameObject, "Cross", "queue_cross");
        }

        GameObject multiply = Child(hud, "DamageMultiply");
        multiply.transform.localPosition = new Vector3(-330f, 100f, 0f);
        // The DamageMultiply component's label is the UILabel on that same object. The group
        // starts inactive.
        multiply.AddComponent<DamageMultiply>().label = multiply.AddComponent<UILabel>();
        multiply.SetActive(false);
        ui.damageMultiply = multiply;
    }

    /// <summary>The five bus strike buttons, named as PowerStrike tells them apart. Each gauge is
    /// the bar under its button; a cleared block fills the gauge of its colour.</summary>
    static void PowerStrikes(GameObject root, UIElements ui) {
        GameObject bar = Child(root, "PowerStrikes");
        bar.transform.localPosition = new Vector3(-600f, -290f, 0f);
        // Places 0 to 4 put the buttons at x = 0, 120, 240, 360, 480 from the bar at -600. Each
        // returned transform is the gauge sprite, stored as that colour's gauge.
        ui.OrangePowerGauge = PowerStrikeButton(bar, PowerStrike.MINIGUN_STRIKE, 0, "orange");
        ui.GreenPowerGauge = PowerStrikeButton(bar, PowerStrike.MEDKIT_STRIKE, 1, "green");
        ui.RedPowerGauge = PowerStrikeButton(bar, PowerStrike.FIRE_STRIKE, 2, "red");
        ui.BluePowerGauge = PowerStrikeButton(bar, PowerStrike.ICE_STRIKE, 3, "blue");
        ui.PurplePowerGauge = PowerStrikeButton(bar, PowerStrike.LAUNCHER_STRIKE, 4, "purple");
    }

    /// <summary>
    /// Builds one strike button and returns the transform of its gauge sprite, not of the button
    /// itself.
    /// </summary>
    static Transform PowerStrikeButton(GameObject parent, string name, int place, string colour) {
        GameObject go = Child(parent, name);
        go.transform.localPosition = new Vector3(120f * place, 0f, 0f);
        // The collider is off until the strike's gauge is full.
        go.AddComponent<BoxCollider>().enabled = false;
        PowerStrike strike = go.AddComponent<PowerStrike>();
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(strike.OnButtonClick));
        strike.emptyBar = Sprite(go, "EmptyBar", "damageBar_Inverted_" + colour);
        strike.bar = Sprite(go, "Gauge", "damageBar_" + colour);
        // The filled bar and the showing sprite both start empty at fill 0, above the inverted
        // empty bar.
        strike.bar.fillAmount = 0f;
        UISprite showing = Sprite(go, "sprite_power_showing", "power_" + colour);
        showing.fillAmount = 0f;
        // The rank shows on a plate that the strikes other than the minigun switch on.
        GameObject plate = Child(go, "RankPlate");
        strike.rank = Label(plate, "Rank", "");
        // The plate starts inactive; the rank label under it is stored on the strike.
        plate.SetActive(false);
        return strike.bar.transform;
    }

    static void HeroObject(GameObject field, Hero.Name name) {
        GameObject go = Child(field, name.ToString());
        // The SkeletonAnimation is added before Hero, so it is already present when the Hero
        // component is added.
        go.AddComponent<SkeletonAnimation>();
        Hero hero = go.AddComponent<Hero>();
        hero._name = name;
        hero.audio = go.AddComponent<AudioSource>();
        // Aura and Slap are empty ParticleSystem children that the hero holds as its effects.
        hero.auraFX = Child<ParticleSystem>(go, "Aura");
        hero.slapFX = Child<ParticleSystem>(go, "Slap");
    }

    static void BusObject(GameObject field, Vector3 home) {
        GameObject go = Child(field, "Bus");
        // home is local to the field, so it moves with the characters' panel.
        go.transform.localPosition = home;
        go.AddComponent<SkeletonAnimation>();
        Bus bus = go.AddComponent<Bus>();
        bus.audio = go.AddComponent<AudioSource>();
        bus.fireBreath = Child<ParticleSystem>(go, "FireBreath");
        bus.fireBreath.gameObject.AddComponent<Renderer>();
        bus.iceBreath = Child<ParticleSystem>(go, "IceBreath");
        bus.iceBreath.gameObject.AddComponent<Renderer>();
    }

    static void WallObject(GameObject field, Vector3 at) {
        GameObject go = Child(field, "Wall");
        go.transform.localPosition = at;
        Wall wall = go.AddComponent<Wall>();
        // Five wall sprites, one for each rank, named Wall1 to Wall5 and using sprites wall1 to
        // wall5; index 0 is rank 1.
        UISprite[] sprites = new UISprite[5];
        for (int i = 0; i < sprites.Length; i++) {
            sprites[i] = Sprite(go, "Wall" + (i + 1), "wall" + (i + 1));
            // Only the wall of the saved rank is switched on when the mission starts.
            sprites[i].enabled = false;
        }
        // Each sprite also has its own field, wall1 to wall5, in the same order as the array.
        wall.wall1 = sprites[0];
        wall.wall2 = sprites[1];
        wall.wall3 = sprites[2];
        wall.wall4 = sprites[3];
        wall.wall5 = sprites[4];
        // Without a wall bought, no wall sprite is shown, and the wall takes no hits.
        wall.currentSprite = sprites[0];
        // The HP label and the smoke are created beside the five sprites, under the same Wall
        // object.
        wall.hpLabel = Label(go, "HP", "");
        wall.smoke = Child<ParticleSystem>(go, "Smoke");
    }

    /// <summary>The level's sounds and block pieces.</summary>
    static void LevelDataObject(GameObject root) {
        GameObject go = Child(root, "LevelData");
        LevelData data = go.AddComponent<LevelData>();
        data.audio = go.AddComponent<AudioSource>();
        data.blockPrefabs = new GameObject[BlockColours.Length];
        for (int i = 0; i < BlockColours.Length; i++) {
            data.blockPrefabs[i] = (GameObject)Resources.Load(BlockPrefabs + Title(BlockColours[i].ToString()));
        }
        data.match4_Hor_BlockPrefab = (GameObject)Resources.Load(BlockPrefabs + "LineHorizontal");
        data.match4_Ver_BlockPrefab = (GameObject)Resources.Load(BlockPrefabs + "LineVertical");
        data.match5_BlockPrefab = (GameObject)Resources.Load(BlockPrefabs + "ColourBomb");
        data.match5_Cross_BlockPrefab = (GameObject)Resources.Load(BlockPrefabs + "Cross");
        data.chainPrefab = (GameObject)Resources.Load(BlockPrefabs + "Chain");
        data.slimePrefab = (GameObject)Resources.Load(BlockPrefabs + "Slime");
        data.fixedBlockPrefab = (GameObject)Resources.Load(BlockPrefabs + "Stone");
        // One sound for each step of a chain of matches; the seventh and later steps repeat the last.
        data.comboSounds = new AudioClip[7];
        for (int i = 0; i < data.comboSounds.Length; i++) {
            // Loads Audio/Combo1 up to Audio/Combo7 as typed AudioClips.
            data.comboSounds[i] = Resources.Load<AudioClip>("Audio/Combo" + (i + 1));
        }
    }

    /// <summary>The mission's popups, hidden until shown.</summary>
    static void Popups(GameObject root) {
        GameObject go = Child(root, "Popups");
        // The container's popup fields are filled in one by one below; each popup starts hidden
        // except the pause popup.
        PopupsContainer popups = go.AddComponent<PopupsContainer>();
        // The map's popups are not in this scene.
        PlayerLoop.LeaveEmpty(popups, "internetChecker", "busPopup", "wallPopup", "heroPopup", "sliderPopup",
            "dialogPopup", "storePopup", "fbConnectPopup", "recordsPopup", "achievementsPopup");

        GameObject message = Child(go, "MessagePopup");
        MessagePopup messagePopup = message.AddComponent<MessagePopup>();
        messagePopup.title = Label(message, "Title", "");
        messagePopup.message = Label(message, "Message", "");
        messagePopup.sprite = Sprite(message, "Sprite", "");
        // The message popup's sprite starts inactive, while its label is created active.
        messagePopup.sprite.gameObject.SetActive(false);
        messagePopup.spriteLabel = Label(message, "SpriteLabel", "");
        // The Close button needs no script of its own; its UIButton calls the popup's handler.
        Child(message, "Close").AddComponent<UIButton>().onClick.Add(new EventDelegate(messagePopup.OnButtonCloseClick));
        message.SetActive(false);
        // Each popup is built, hidden, and only then stored on the container.
        popups.messagePopup = messagePopup;

        GameObject loading = Child(go, "LoadingPopup");
        LoadingPopup loadingPopup = loading.AddComponent<LoadingPopup>();
        loadingPopup.loader = Sprite(loading, "Loader", "loader");
        loadingPopup.infoLabel = Label(loading, "Info", "");
        loading.SetActive(false);
        popups.loadingPopup = loadingPopup;

        GameObject pause = Child(go, "PausePopup");
        PausePopup pausePopup = pause.AddComponent<PausePopup>();
        pausePopup.musicSlider = Child<UISlider>(pause, "MusicSlider");
        pausePopup.musicSlider.onChange.Add(new EventDelegate(pausePopup.OnMusicValueChange));
        pausePopup.sfxSlider = Child<UISlider>(pause, "SfxSlider");
        pausePopup.sfxSlider.onChange.Add(new EventDelegate(pausePopup.OnSfxValueChange));
        // Awake from the start and shrunk to nothing: showing it needs the level manager it takes
        // on waking, and it sets its sliders from the saved volumes before it is first opened.
        pause.transform.localScale = Vector3.zero;
        // The pause popup is not deactivated, unlike the others.
        popups.pausePopup = pausePopup;

        GameObject confirm = Child(go, "ConfirmPopup");
        ConfirmPopup confirmPopup = confirm.AddComponent<ConfirmPopup>();
        confirmPopup.messageLabel = Label(confirm, "Message", "");
        confirm.SetActive(false);
        // Only the message label is created; the confirm popup's buttons are not built here.
        popups.confirmPopup = confirmPopup;

        popups.tutorialPopup = TutorialPopupObject(go);
        popups.gameEndPopup = GameEndPopupObject(go);
    }

    static TutorialPopup TutorialPopupObject(GameObject parent) {
        GameObject go = Child(parent, "TutorialPopup");
        TutorialPopup popup = go.AddComponent<TutorialPopup>();
        popup.scrollView = Child<UIScrollView>(go, "ScrollView");
        popup.tuts = new List<TutorialPage>();
        // Five pages sit 600 apart inside the scroll view, at x = 0, 600, 1200, 1800 and 2400, and
        // are kept in tuts in that order.
        for (int i = 1; i <= 5; i++) {
            TutorialPage page = Child<TutorialPage>(popup.scrollView.gameObject, "Page" + i);
            page.transform.localPosition = new Vector3(600f * (i - 1), 0f, 0f);
            popup.tuts.Add(page);
        }
        // Both buttons call the same OnSliderButtonClick; each SliderButton's direction field is
        // what tells them apart.
        popup.nextButton = SliderButtonObject(go, "NextButton", SliderButton.Direction.NEXT, popup);
        popup.prevButton = SliderButtonObject(go, "PrevButton", SliderButton.Direction.PREV, popup);
        popup.closeButton = Child(go, "CloseButton");
        popup.closeButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(popup.OnButtonCloseClick));
        go.SetActive(false);
        return popup;
    }

    static SliderButton SliderButtonObject(GameObject parent, string name, SliderButton.Direction direction, TutorialPopup popup) {
        GameObject go = Child(parent, name);
        SliderButton button = go.AddComponent<SliderButton>();
        button.direction = direction;
        // The label is stored on the button with empty text.
        button.label = Label(go, "Label", "");
        // The handler finds which button was pressed through UIButton.current.
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(popup.OnSliderButtonClick));
        return button;
    }

    /// <summary>The mission's result: won or lost, the score, each hero's experience, and the
    /// friends' scores on this mission.</summary>
    static GameEndPopup GameEndPopupObject(GameObject parent) {
        GameObject go = Child(parent, "GameEndPopup");
        GameEndPopup popup = go.AddComponent<GameEndPopup>();
        popup.titleLabel = Label(go, "Title", "");
        // Won and Lost each carry their own banner sprite; both are built, and the popup's fields
        // give it both objects.
        popup.wonGo = Child(go, "Won");
        Sprite(popup.wonGo, "Banner", "mission_won");
        popup.lostGo = Child(go, "Lost");
        Sprite(popup.lostGo, "Banner", "mission_lost");
        popup.scoreLabel = Number(go, "Score");
        popup.goldLabel = Number(go, "Gold");
        popup.levelUpGo = Child(go, "LevelUp");
        // The level-up number is a child of the LevelUp object and is named "Gold" there.
        popup.levelUpLabel = Number(popup.levelUpGo, "Gold");

        // One item a hero; the heroes who did not fight are hidden when the popup opens.
        popup.heroesGrid = Child<HeroesGrid>(go, "Heroes");
        // Same three heroes, in the same order as BuildGame, each as one item under the grid.
        foreach (Hero.Name name in new Hero.Name[] { Hero.Name.BOB, Hero.Name.HUNTER, Hero.Name.CRASHGIRL }) {
            HeroItemObject(popup.heroesGrid.gameObject, name);
        }

        popup.friendsScrollView = Child<UIScrollView>(go, "Friends");
        popup.friendsGrid = Child<PlayerRecordsGrid>(popup.friendsScrollView.gameObject, "Grid");
        popup.playerRecordItem = (GameObject)Resources.Load(PlayerRecordPrefab);
        popup.fbConnectButton = Child(go, "ConnectButton");
        // The connect and invite buttons are kept on the popup as objects; their clicks go to its
        // Facebook handlers.
        popup.fbConnectButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(popup.OnFBConnectClick));
        popup.fbInviteButton = Child(go, "InviteButton");
        popup.fbInviteButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(popup.OnInviteClick));
        Child(go, "ContinueButton").AddComponent<UIButton>().onClick.Add(new EventDelegate(popup.OnButtonContinueClick));
        // The popup is deactivated only after all its children are wired.
        go.SetActive(false);
        return popup;
    }

    static void HeroItemObject(GameObject grid, Hero.Name name) {
        GameObject go = Child(grid, name.ToString());
        HeroItem item = go.AddComponent<HeroItem>();
        item.heroName = name;
        item.plankSprite = Sprite(go, "Plank", "plank");
        item.ringSprite = Sprite(go, "Ring", "ring");
        // The avatar sprite name and the localization key are both the lowercase enum name, for
        // example BOB gives "bob".
        item.avatarSprite = Sprite(go, "Avatar", name.ToString().ToLower());
        item.crossSprite = Sprite(go, "Cross", "cross");
        item.nameLabel = Label(go, "Name", Localization.Get(name.ToString().ToLower()));
        item.rankLabel = Label(go, "Rank", "");
        item.rankBar = Sprite(go, "RankBar", "exp_bar");
        item.hpLabel = Label(go, "HP", "");
        item.hpBar = Sprite(go, "HPBar", "hp_bar");
        item.expLabel = Number(go, "Experience");
        item.levelUpGo = Child(go, "LevelUp");
        Sprite(item.levelUpGo, "Arrow", "level_up");
        // The level-up arrow group starts inactive.
        item.levelUpGo.SetActive(false);
    }

    // ---- prefabs ---------------------------------------------------------------------------

    /// <summary>A board piece: its sprite, its burst, and the dot it sends to its gauge (switched
    /// off until the block is cleared).</summary>
    static GameObject BlockPrefab(MainGameSystem.CommonBlock colour, MainGameSystem.SpecialBlock special) {
        // A plain block is named from its colour, for example "BlockRed". A special is named from
        // its kind instead, for example "BlockMatched_5", because its colour is NONE.
        GameObject go = new GameObject(special == MainGameSystem.SpecialBlock.NONE ? "Block" + Title(colour.ToString()) : "Block" + Title(special.ToString()));
        go.AddComponent<UISprite>();
        go.AddComponent<Animator>();
        Block block = go.AddComponent<Block>();
        // Colour and special kind are set on the component before the object is returned, so every
        // instance made from this object starts with them.
        block._type = colour;
        block._specialType = special;
        // The Burst child becomes the block's parsys; its FlyingList is set directly, so
        // Block.Awake's lookup finds it already set.
        block.parsys = Child<ParticleSystem>(go, "Burst");
        GameObject dots = Child(go, "FlyingList");
        block.flyingDot = dots.AddComponent<FlyingList>();
        GameObject dot = Child(dots, "Dot");
        dot.AddComponent<UISprite>().spriteName = "dot";
        dot.AddComponent<FlyingDot>();
        // Only the dots' parent is deactivated; the Dot and its FlyingDot stay active underneath
        // it.
        dots.SetActive(false);
        return go;
    }

    /// <summary>The chain, slime or stone put on a locked block; it bursts when the lock breaks.</summary>
    static GameObject LockPrefab(string kind) {
        // The object is named by the kind, and its sprite is the kind in lower case, for example
        // "Stone" gives "stone".
        GameObject go = new GameObject(kind);
        go.AddComponent<UISprite>().spriteName = kind.ToLower();
        // The Burst child is made but not kept in a field.
        Child<ParticleSystem>(go, "Burst");
        return go;
    }

    static GameObject OrbEffect() {
        GameObject go = new GameObject("Orb");
        go.AddComponent<Renderer>();
        // The trail is a child of the orb, so it follows the orb's transform.
        Child<TrailRenderer>(go, "Trail");
        return go;
    }

    static GameObject SparkEffect() {
        GameObject go = new GameObject("Spark");
        go.AddComponent<Renderer>();
        go.AddComponent<ParticleSystem>();
        return go;
    }

    static GameObject DamageLabelRow() {
        GameObject go = new GameObject("DamageLabel");
        // The label and the DamageLabel script share one object.
        go.AddComponent<UILabel>();
        go.AddComponent<DamageLabel>();
        return go;
    }

    static GameObject PlayerRecordRow() {
        GameObject go = new GameObject("PlayerRecord");
        PlayerRecord record = go.AddComponent<PlayerRecord>();
        // The avatar is a UITexture, not a sprite; every other field of the record is a sprite or
        // label named here.
        record.playerFrame = Sprite(go, "Frame", "record_frame");
        record.playerAvatar = Child<UITexture>(go, "Avatar");
        record.playerPlace = Label(go, "Place", "");
        record.playerName = Label(go, "Name", "");
        record.playerScore = Label(go, "Score", "");
        record.separator = Sprite(go, "Separator", "separator");
        return go;
    }

    static GameObject EnemyPrefab(string prefabName, Monster.Name name) {
        // The object takes the table's prefab name, for example "Butcher".
        GameObject go = new GameObject(prefabName);
        go.AddComponent<SkeletonAnimation>();
        go.AddComponent<Renderer>();
        Monster monster = go.AddComponent<Monster>();
        monster._name = name;
        monster.audio = go.AddComponent<AudioSource>();
        monster.slapFX = Child<ParticleSystem>(go, "Slap");
        // The first clip is the monster's call as it comes out of the hatch.
        monster.talkAudio = new AudioClip[] { Resources.Load<AudioClip>("Audio/" + prefabName + "Talk") };
        return go;
    }

    // ---- widgets ---------------------------------------------------------------------------

    static UISprite Sprite(GameObject parent, string name, string spriteName) {
        // Each sprite gets its own child object, so the name given here is the name of that child.
        UISprite sprite = Child<UISprite>(parent, name);
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>
    /// The text is set as given; the callers pass either empty text or an already localized string.
    /// </summary>
    static UILabel Label(GameObject parent, string name, string text) {
        UILabel label = Child<UILabel>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Unlike Label, this sets no text and returns the NumberLabel, not the UILabel.
    /// </summary>
    static NumberLabel Number(GameObject parent, string name) {
        GameObject go = Child(parent, name);
        go.AddComponent<UILabel>();
        return go.AddComponent<NumberLabel>();
    }

    /// <summary>
    /// Keeps the first character and lowercases the rest: "PURPLE" gives "Purple", "MATCHED_CROSS"
    /// gives "Matched_cross". An empty string makes Substring(0, 1) throw, and null throws as well.
    /// </summary>
    static string Title(string word) {
        return word.Substring(0, 1) + word.Substring(1).ToLower();
    }
}
