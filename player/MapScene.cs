// The world map scene: the mission path with the player's pointer, the purse labels, the hero and
// power-up buttons, the hatch, and every map popup with the rows, pages and buttons its script
// looks up. Also the prefabs the map loads by path (friends' pointers, records rows).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Hooks the world map into the scene table through MapScene.Register.
    /// </summary>
    static partial void RegisterMapScene() {
        MapScene.Register();
    }
}

/// <summary>
/// The world map of the scene table. Object names are what `screen` shows and what
/// `call ... from PATH` takes, e.g. "UI Root/Map/MapMissions/Mission1" or
/// "UI Root/Popups/SliderPopup/Next".
/// </summary>
public static class MapScene
{
    /// <summary>
    /// Each prefab path is both the key Register uses and a path loaded through Resources.Load
    /// below, so the two uses must stay equal.
    /// </summary>
    public const string PointerPrefab = "Map/Guilds_1/Pointer";
    public const string PlayerItemPrefab = "Map/Records/PlayerItem";
    public const string PlayerRecordPrefab = "Map/Records/PlayerRecord";
    /// <summary>
    /// Mission buttons get ids 1 to 260; BuildMissions makes one per id.
    /// </summary>
    public const int MissionCount = 260;
    /// <summary>
    /// This is the pixel spacing between neighbouring mission buttons, and also the unit for the
    /// survival button's offset.
    /// </summary>
    const float MissionStep = 120f;

    /// <summary>
    /// Several things follow this order: heroesAvailableAt, the map's hero buttons and the slider's
    /// hero cards. BuildHeroPopup reads indexes 0, 1 and 2 as BOB, HUNTER and CRASHGIRL.
    /// </summary>
    static readonly Hero.Name[] heroes = { Hero.Name.BOB, Hero.Name.HUNTER, Hero.Name.CRASHGIRL };
    // Missions at which each hero joins, as the story dialogs of missions 70 and 121 tell.
    static readonly int[] heroesAvailableAt = { 1, 70, 121 };
    /// <summary>
    /// The order places the strike slides left to right on the bus page and the upgrade rows top to
    /// bottom in the bus popup.
    /// </summary>
    static readonly PowerStrike.Name[] strikes = {
        PowerStrike.Name.MINIGUN, PowerStrike.Name.MEDKIT, PowerStrike.Name.FLAMETHROWER,
        PowerStrike.Name.ICETHROWER, PowerStrike.Name.LAUNCHER
    };

    public static void Register() {
        // The scene is keyed by the world map's entry in GameManager.sceneData. The three prefab
        // makers answer the same paths that are loaded below.
        PlayerLoop.RegisterScene(GameManager.sceneData[SceneItem.WORLD_MAP], Build);
        PlayerLoop.RegisterPrefab(PointerPrefab, MakePointer);
        PlayerLoop.RegisterPrefab(PlayerItemPrefab, MakePlayerItem);
        PlayerLoop.RegisterPrefab(PlayerRecordPrefab, MakePlayerRecord);
    }

    // ---- the scene ---------------------------------------------------------------------------
    static void Build() {
        // The scene is built in one pass, and the order matters where one part reads another. The
        // purse takes the hatch's Animator. The slider must exist before the hero popup reads its
        // cards, and the Facebook handler takes the slider's records slide.
        GameObject camera = new GameObject("Main Camera");
        // Camera.main looks for this MainCamera tag.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject root = new GameObject("UI Root");

        GameObject uiCamera = Scenes.Child(root, "MapCamera");
        uiCamera.AddComponent<Camera>();
        // MapCamera holds the drag, viewport and zoom scripts together. Its UIDraggableCamera goes
        // to BuildMissions, which bounds it by the mission path.
        UIDraggableCamera draggable = uiCamera.AddComponent<UIDraggableCamera>();
        uiCamera.AddComponent<UIViewport>();
        CameraZoom zoom = uiCamera.AddComponent<CameraZoom>();
        zoom.bg = Scenes.Child<UITexture>(uiCamera, "bg");
        // Each pinch changes the view's size (1: the whole screen) by a step, from near to far.
        const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        // These fields are private, so reflection sets them. If one is renamed, GetField returns
        // null and SetValue throws. At 0.1 a step, ten pinches cover 0.5 to 1.5.
        typeof(CameraZoom).GetField("orthZoomStep", hidden).SetValue(zoom, 0.1f);
        typeof(CameraZoom).GetField("orthZoomMinSize", hidden).SetValue(zoom, 0.5f);
        typeof(CameraZoom).GetField("orthZoomMaxSize", hidden).SetValue(zoom, 1.5f);

        MapUIElements ui = BuildPurse(root);
        BuildLevelData(root);
        Animator hatch = BuildHatch(root);
        // The hatch is built after the purse so its Animator can be handed to MapUIElements.
        ui._hatch = hatch;

        GameObject map = Scenes.Child(root, "Map");
        BuildMissions(map, draggable);

        HeroButton[] heroButtons = BuildHeroButtons(root);
        // MapHeroes is a root of its own, outside UI Root, so its path is just "MapHeroes".
        new GameObject("MapHeroes").AddComponent<MapHeroes.LevelManager>();
        GameObject popups = Scenes.Child(root, "Popups");
        PopupsContainer container = popups.AddComponent<PopupsContainer>();
        // The map builds no game-end or pause popup; these two fields of the container are the
        // ones for them.
        PlayerLoop.LeaveEmpty(container, "gameEndPopup", "pausePopup");

        GPGSAuthenticate gpgs = BuildAchievementsButton(root);
        FacebookHandler facebook = Add<FacebookHandler>(root, "FacebookHandler");
        Fill(facebook);
        // The records button sits on the UI root and calls the Facebook handler, not a popup.
        Button(root, "RecordsButton", facebook, "OnRecordsButtonClick");
        Add<InternetChecker>(popups, "InternetChecker");

        BuildMessagePopup(popups);
        BuildLoadingPopup(popups);
        BuildDialogPopup(popups);
        SliderPopup slider = BuildSliderPopup(popups);
        // Passing true makes GetComponentInChildren search inactive objects too. That is needed
        // because the slider popup starts hidden.
        facebook.rs = slider.GetComponentInChildren<RecordsSlide>(true);
        BuildHeroPopup(popups, heroButtons, slider);
        // The bus and wall builders also put their opening buttons, BusButton and WallButton, on
        // the UI root.
        BuildBusPopup(popups, root);
        BuildWallPopup(popups, root);
        BuildStore(popups);
        BuildConfirmPopup(popups);
        BuildTutorialPopup(popups);
        BuildFacebookConnectPopup(popups);
        BuildRecordsPopup(popups);
        BuildAchievementsPopup(popups, gpgs);
    }

    static MapUIElements BuildPurse(GameObject root) {
        MapUIElements ui = Add<MapUIElements>(root, "MapUIElements");
        // Cash and Gold are UILabel children, each with a NumberLabel added on the same object.
        // The purse keeps the NumberLabel.
        ui._cashLabel = Scenes.Child<UILabel>(ui.gameObject, "Cash").gameObject.AddComponent<NumberLabel>();
        ui._goldLabel = Scenes.Child<UILabel>(ui.gameObject, "Gold").gameObject.AddComponent<NumberLabel>();
        ui.googleAnalytics = Scenes.Child<GoogleAnalyticsV3>(ui.gameObject, "GoogleAnalytics");
        return ui;
    }

    static void BuildLevelData(GameObject root) {
        GameObject go = Scenes.Child(root, "MapLevelData");
        AudioSource audio = go.AddComponent<AudioSource>();
        MapLevelData data = go.AddComponent<MapLevelData>();
        data.audio = audio;
        // The seven clips are the scene's sound assets: blank clips named after their fields.
    }

    static Animator BuildHatch(GameObject root) {
        GameObject go = Scenes.Child(root, "Hatch");
        Animator animator = go.AddComponent<Animator>();
        // Animator, Hatch and MapHatchClip share one object. MapHatchClip reads the Animator's
        // "close" flag, and its SendMessage calls reach the scripts on this object.
        Hatch hatch = go.AddComponent<Hatch>();
        go.AddComponent<MapHatchClip>();
        Fill(hatch);
        // MapUIElements keeps the Animator, not the Hatch script.
        return animator;
    }

    // The mission path: buttons 1..260 in id order under MapMissions, the player's pointer on it,
    // and the survival button beside it (outside, so the children stay indexed by id - 1).
    static MapMissions BuildMissions(GameObject map, UIDraggableCamera uiCamera) {
        GameObject go = Scenes.Child(map, "MapMissions");
        MapMissions missions = go.AddComponent<MapMissions>();
        missions.uiCamera = uiCamera;
        // In NGUI, rootForBounds is the transform whose bounds limit the camera's drag; here it is
        // the whole mission path.
        uiCamera.rootForBounds = go.transform;

        GameObject pointerGo = Scenes.Child(go, "MyPointer");
        // The player's pointer is tagged "Pointer" and begins as the only entry of
        // missions.pointers.
        pointerGo.tag = "Pointer";
        UISprite pointerSprite = pointerGo.AddComponent<UISprite>();
        pointerSprite.spriteName = "pointer";
        AudioSource pointerAudio = pointerGo.AddComponent<AudioSource>();
        Pointer pointer = pointerGo.AddComponent<Pointer>();
        pointer.isMyPointer = true;
        // Strings as a scene file holds them: empty, not missing, until Facebook names the player.
        pointer.userId = string.Empty;
        pointer.userName = string.Empty;
        pointer.audio = pointerAudio;
        pointer.avatar = Scenes.Child<UITexture>(pointerGo, "avatar");
        missions.myPointer = pointerSprite;
        missions.pointers = new List<Pointer> { pointer };

        LevelCollection levels = null;
        // Without a LevelCollection text asset, levels stays null and PlayMode makes every mission
        // STORY.
        TextAsset levelText = Resources.Load<TextAsset>("LevelCollection");
        if (levelText != null) {
            levels = LevelCollection.LoadFromText(levelText.text);
        }
        for (int id = 1; id <= MissionCount; id++) {
            MissionButton button = MakeMissionButton(go, "Mission" + id, id, PlayMode(levels, id), missions);
            // A winding path: ten missions a row, every other row walked back.
            int row = (id - 1) / 10;
            // Id 15 is row 1, column 4, and the odd row mirrors it to column 5, at (600, 120). Id
            // 10 lies at (1080, 0) and id 11 just above it at (1080, 120), where the path turns.
            int col = (id - 1) % 10;
            if (row % 2 == 1) {
                col = 9 - col;
            }
            button.transform.localPosition = new Vector3(col * MissionStep, row * MissionStep, 0f);
            // The mission buttons leave these two fields empty; only the survival button fills
            // them, below.
            PlayerLoop.LeaveEmpty(button, "pointer", "waveRecord");
        }

        // The survival button has id 0 and sits under Map, not MapMissions, two steps left of
        // mission 1 at x = -240.
        MissionButton survival = MakeMissionButton(map, "Survival", 0, MainGameSystem.PlayMode.SURVIVAL, missions);
        survival.transform.localPosition = new Vector3(-2f * MissionStep, 0f, 0f);
        // The survival button is always drawn; before mission 110 its tap opens a message.
        survival.buttonSprite.enabled = true;
        survival.waveRecord = Scenes.Child<UILabel>(survival.gameObject, "waveRecord");
        GameObject survivalPointer = Scenes.Child(survival.gameObject, "SurvivalPointer");
        survival.pointer = survivalPointer.AddComponent<UISprite>();
        survival.pointer.spriteName = "pointer_survival";
        Pointer survivalMarker = survivalPointer.AddComponent<Pointer>();
        survivalMarker.isSurvivalPointer = true;
        survivalMarker.userId = string.Empty;
        survivalMarker.userName = string.Empty;
        survivalMarker.audio = survivalPointer.AddComponent<AudioSource>();
        survivalMarker.avatar = Scenes.Child<UITexture>(survivalPointer, "avatar");
        // The survival pointer starts hidden.
        survivalPointer.SetActive(false);
        missions.survivalButton = survival;
        return missions;
    }

    static MainGameSystem.PlayMode PlayMode(LevelCollection levels, int id) {
        // The level is looked up by its numeric id. A missing collection, a null level list or no
        // level for the id all give STORY.
        LevelCollection.LevelContainer level = levels != null && levels.levels != null ? levels.GetLevelByName(id) : null;
        return level != null ? level.PlayMode : MainGameSystem.PlayMode.STORY;
    }

    static MissionButton MakeMissionButton(GameObject parent, string name, int id, MainGameSystem.PlayMode mode, MapMissions missions) {
        // Every mission button, the survival one included, reports its click to
        // MapMissions.OnMissionClick.
        GameObject go = Button(parent, name, missions, "OnMissionClick");
        MissionButton button = go.AddComponent<MissionButton>();
        button.iD = id;
        button.playMode = mode;
        button.buttonSprite = go.GetComponent<UISprite>();
        // This reuses the sprite Button made, swapping its "button" name for "hexagon".
        button.buttonSprite.spriteName = "hexagon";
        // Unreached missions show no hexagon until the map lays out the player's progress.
        button.buttonSprite.enabled = false;
        // The number label goes on the button's own object, beside its sprite.
        button.NumberLabel = go.AddComponent<UILabel>();
        return button;
    }

    static HeroButton[] BuildHeroButtons(GameObject root) {
        GameObject group = Scenes.Child(root, "HeroButtons");
        HeroButton[] buttons = new HeroButton[heroes.Length];
        for (int i = 0; i < heroes.Length; i++) {
            // Each hero button is named after its enum value, e.g. "BOB", and placed 160 pixels
            // from the last.
            GameObject go = Scenes.Child(group, heroes[i].ToString());
            go.tag = "HeroButton";
            // The collider exists before BuildHeroPopup adds the click, so Clickable adds no
            // second one.
            go.AddComponent<BoxCollider>();
            HeroButton button = go.AddComponent<HeroButton>();
            button.heroName = heroes[i];
            button.availableAt = heroesAvailableAt[i];
            go.transform.localPosition = new Vector3(i * 160f, 0f, 0f);
            // The avatar set two lines down is one of the widgets Fill creates here. So is the
            // timerLabel the hero popup later takes.
            Fill(button);
            Markers(button, "newItem");
            // The sprite name is the lower-cased hero name, e.g. "bob".
            button.avatar.spriteName = heroes[i].ToString().ToLower();
            buttons[i] = button;
        }
        return buttons;
    }

    static void MakePowerupButton(GameObject root, string name, PowerupButton.PowerupType type, MonoBehaviour popup, string method) {
        // The power-up button is a Button on the root whose click opens the popup passed in.
        PowerupButton button = Button(root, name, popup, method).AddComponent<PowerupButton>();
        button.powerupType = type;
        Markers(button, "newItem");
    }

    static GPGSAuthenticate BuildAchievementsButton(GameObject root) {
        GameObject go = Scenes.Child(root, "AchievementsButton");
        GPGSAuthenticate gpgs = go.AddComponent<GPGSAuthenticate>();
        // Unlike Button, this object gets no "button" sprite: just the collider, the click and the
        // badge sprite.
        Clickable(go, gpgs, "OnAchivementsButtonClick");
        gpgs.achAvailable = Sprite(go, "achAvailable", "achievement_badge");
        return gpgs;
    }

    // ---- popups ------------------------------------------------------------------------------
    static GameObject Popup(GameObject parent, string name) {
        GameObject go = Scenes.Child(parent, name);
        // Popups made here start inactive. The hero popup does not use this helper and is hidden
        // by scale instead.
        go.SetActive(false);
        return go;
    }

    static void BuildMessagePopup(GameObject popups) {
        GameObject go = Popup(popups, "MessagePopup");
        MessagePopup popup = go.AddComponent<MessagePopup>();
        Fill(popup);
        Button(go, "Close", popup, "OnButtonCloseClick");
        Button(go, "Go", popup, "OnMessageButtonClick");
    }

    static void BuildLoadingPopup(GameObject popups) {
        Fill(Popup(popups, "LoadingPopup").AddComponent<LoadingPopup>());
    }

    static void BuildDialogPopup(GameObject popups) {
        GameObject go = Popup(popups, "DialogPopup");
        DialogPopup popup = go.AddComponent<DialogPopup>();
        Fill(popup);
        // The dialog itself is the click area, so a touch anywhere on it calls OnScreenTouch.
        Clickable(go, popup, "OnScreenTouch");
    }

    // The mission preparation slider: pages RECORDS, HEROES, BUS, WALL and TOP_GUN, in that order.
    static SliderPopup BuildSliderPopup(GameObject popups) {
        GameObject go = Popup(popups, "SliderPopup");
        SliderPopup slider = go.AddComponent<SliderPopup>();
        slider.scrollView = Scenes.Child<UIScrollView>(go, "ScrollView");
        // Next and Prev share one handler, and the SliderButton's direction tells them apart.
        slider.nextButton = MakeSliderButton(go, "Next", SliderButton.Direction.NEXT, slider, "OnSliderButtonClick");
        slider.prevButton = MakeSliderButton(go, "Prev", SliderButton.Direction.PREV, slider, "OnSliderButtonClick");
        Button(go, "Close", slider, "OnButtonCloseClick");

        GameObject scroll = slider.scrollView.gameObject;
        // The list must follow SliderPageType's values, because BuildHeroPopup takes the hero page
        // as pages[(int)HEROES].
        slider.pages = new List<SliderPage> {
            RecordsPage(scroll),
            HeroesPage(scroll),
            BusPage(scroll),
            WallPage(scroll),
            TopGunPage(scroll)
        };
        for (int i = 0; i < slider.pages.Count; i++) {
            // Pages lie 1000 pixels apart in the scroll view, from RECORDS at x = 0 to TOP_GUN at
            // x = 4000.
            slider.pages[i].transform.localPosition = new Vector3(i * 1000f, 0f, 0f);
        }
        return slider;
    }

    static SliderPage Page(GameObject scroll, string name, SliderPopup.SliderPageType type) {
        SliderPage page = Add<SliderPage>(scroll, name);
        page.pageType = type;
        if (type != SliderPopup.SliderPageType.BUS) {
            // Only the bus page gets a _bus, which BusPage sets; the other four pages hand that
            // field to LeaveEmpty.
            PlayerLoop.LeaveEmpty(page, "_bus");
        }
        return page;
    }

    static SliderPage RecordsPage(GameObject scroll) {
        SliderPage page = Page(scroll, "RecordsPage", SliderPopup.SliderPageType.RECORDS);
        RecordsSlide records = Add<RecordsSlide>(page.gameObject, "RecordsSlide");
        records.scrollView = Scenes.Child<UIScrollView>(records.gameObject, "ScrollView");
        records.grid = Scenes.Child<PlayerRecordsGrid>(records.scrollView.gameObject, "Grid");
        records.playerRecordItem = Resources.Load<GameObject>(PlayerRecordPrefab);
        // Fill only fills null fields, so scrollView, grid and the loaded prefab set above stay as
        // they are.
        Fill(records);
        return page;
    }

    static SliderPage HeroesPage(GameObject scroll) {
        SliderPage page = Page(scroll, "HeroesPage", SliderPopup.SliderPageType.HEROES);
        GameObject grid = Scenes.Child(page.gameObject, "HeroesGrid");
        grid.AddComponent<HeroesGrid>();
        foreach (Hero.Name hero in heroes) {
            GameObject go = Scenes.Child(grid, hero.ToString());
            HeroSlide slide = go.AddComponent<HeroSlide>();
            go.AddComponent<OnDragDropHero>();
            slide.heroName = hero;
            slide.sliderPage = page;
            // The restore labels are set before Fill, so they stay under the button and Fill makes
            // no second copies.
            GameObject restore = Button(go, "RestoreButton", slide, "OnHeroHpRestoreClick");
            slide.hpRestoreLabel = Label(restore, "hpRestoreLabel");
            slide.restorePriceLabel = Label(restore, "restorePriceLabel");
            Fill(slide);
            // Cards are added in heroes order, and BuildHeroPopup reads them back by index.
            page.heroeSlides.Add(slide);
        }
        return page;
    }

    static SliderPage BusPage(GameObject scroll) {
        SliderPage page = Page(scroll, "BusPage", SliderPopup.SliderPageType.BUS);
        page._bus = MakeBusSprite(page.gameObject);
        for (int i = 0; i < strikes.Length; i++) {
            GameObject go = Scenes.Child(page.gameObject, strikes[i].ToString());
            // Strike slides sit 150 pixels apart in a row at y = -200 on the bus page.
            go.transform.localPosition = new Vector3(i * 150f, -200f, 0f);
            PowerStrikeSlide slide = go.AddComponent<PowerStrikeSlide>();
            slide._name = strikes[i];
            slide.busPage = page;
            GameObject charge = Button(go, "ChargeButton", slide, "OnButtonChargeClick");
            slide.chargePriceLabel = Label(charge, "chargePriceLabel");
            GameObject video = Button(go, "ChargeVideoButton", slide, "OnButtonChargeVideoClick");
            Label(video, "Label");
            Sprite(video, "icon", "video");
            slide.chargeVideoGo = video;
            Button(go, "InfoButton", slide, "OnButtonInfoClick");
            // Each slide has its own info popup, which closes through the slide's
            // OnInfoPopupCloseClick.
            slide.infoPopup = MakeInfoPopup(go, strikes[i], slide, "OnInfoPopupCloseClick");
            // With boxed set, each widget Fill adds sits in its own holder named after the field
            // plus "Box". chargedGo is then added as a hidden marker.
            Fill(slide, true);
            Markers(slide, "chargedGo");
        }
        return page;
    }

    static SliderPage WallPage(GameObject scroll) {
        SliderPage page = Page(scroll, "WallPage", SliderPopup.SliderPageType.WALL);
        GameObject go = Scenes.Child(page.gameObject, "WallSlide");
        WallSlide slide = go.AddComponent<WallSlide>();
        // The gold and cash buttons both call OnBuyWallClick.
        GameObject gold = Button(go, "GoldButton", slide, "OnBuyWallClick");
        slide.wallGoldPrice = Label(gold, "wallGoldPrice");
        GameObject cash = Button(go, "CashButton", slide, "OnBuyWallClick");
        slide.wallCashPrice = Label(cash, "wallCashPrice");
        Fill(slide, true);
        Markers(slide, "soldGo");
        return page;
    }

    // The top gun page: the button's parent is named RANGE_BUTTON or MELEE_BUTTON, which tells
    // the slot; the weapon pictures sit in those slots, laid out by the page's grid.
    static SliderPage TopGunPage(GameObject scroll) {
        SliderPage page = Page(scroll, "TopGunPage", SliderPopup.SliderPageType.TOP_GUN);
        GameObject go = Scenes.Child(page.gameObject, "TopGunSlide");
        TopGunSlide slide = go.AddComponent<TopGunSlide>();
        GameObject grid = Scenes.Child(go, "Grid");
        // The UIGrid lays out the two slot objects made below.
        grid.AddComponent<UIGrid>();

        GameObject range = Scenes.Child(grid, "RANGE_BUTTON");
        slide.rangeWeaponPic = Scenes.Child<UISprite>(range, "rangeWeaponPic");
        slide.currentRangeWeaponPic = Scenes.Child<UISprite>(range, "currentRangeWeaponPic");
        GameObject rangeBuy = Button(range, "BuyButton", slide, "OnBuyGunClick");
        slide.rangeCashPrice = Label(rangeBuy, "rangeCashPrice");
        slide.rangeCashLabel = Label(rangeBuy, "rangeCashLabel");
        // Each availability label sits under an AvailableAt holder, and the melee slot repeats the
        // same shape.
        slide.availableAtRange = Label(Scenes.Child(range, "AvailableAt"), "availableAtRange");

        GameObject melee = Scenes.Child(grid, "MELEE_BUTTON");
        slide.meleeWeaponPic = Scenes.Child<UISprite>(melee, "meleeWeaponPic");
        slide.currentMeleeWeaponPic = Scenes.Child<UISprite>(melee, "currentMeleeWeaponPic");
        GameObject meleeBuy = Button(melee, "BuyButton", slide, "OnBuyGunClick");
        slide.meleeCashPrice = Label(meleeBuy, "meleeCashPrice");
        slide.meleeCashLabel = Label(meleeBuy, "meleeCashLabel");
        slide.availableAtMelee = Label(Scenes.Child(melee, "AvailableAt"), "availableAtMelee");
        Fill(slide);
        return page;
    }

    static BusSprite MakeBusSprite(GameObject parent) {
        // The bus picture is a base texture plus one each for flamethrower, icethrower and
        // launcher. The bus page and the bus popup each build their own.
        BusSprite bus = Add<BusSprite>(parent, "BusSprite");
        bus.busBase = Scenes.Child<UITexture>(bus.gameObject, "busBase");
        bus.flamethrower = Scenes.Child<UITexture>(bus.gameObject, "flamethrower");
        bus.icethrower = Scenes.Child<UITexture>(bus.gameObject, "icethrower");
        bus.launcher = Scenes.Child<UITexture>(bus.gameObject, "launcher");
        return bus;
    }

    // The table of a power strike's five ranks, hidden until its info button is pressed.
    static GameObject MakeInfoPopup(GameObject parent, PowerStrike.Name strike, MonoBehaviour owner, string close) {
        GameObject go = Scenes.Child(parent, "InfoPopup");
        PowerInfoPopup info = go.AddComponent<PowerInfoPopup>();
        info._name = strike;
        Fill(info);
        // The close button calls back into the owner, not into the info popup.
        Button(go, "Close", owner, close);
        go.SetActive(false);
        return go;
    }

    static void BuildHeroPopup(GameObject popups, HeroButton[] heroButtons, SliderPopup slider) {
        GameObject go = Scenes.Child(popups, "HeroPopup");
        HeroPopup popup = go.AddComponent<HeroPopup>();
        PlayerLoop.LeaveEmpty(popup, "LM");
        // The popup starts with no hero chosen.
        popup.heroName = Hero.Name.NONE;
        foreach (HeroButton heroButton in heroButtons) {
            // Every map hero button opens this popup through OnHeroPageClick.
            Clickable(heroButton.gameObject, popup, "OnHeroPageClick");
        }
        Button(go, "Close", popup, "OnButtonCloseClick");
        GameObject restore = Button(go, "RestoreButton", popup, "OnHeroHpRestoreClick");
        popup.hpRestoreLabel = Label(restore, "hpRestoreLabel");
        popup.hpRestorePriceLabel = Label(restore, "hpRestorePriceLabel");
        GameObject upgrade = Button(go, "HpUpgradeButton", popup, "OnHeroHpUpgradeClick");
        popup.upgradeHpPriceLabel = Label(upgrade, "upgradeHpPriceLabel");
        popup.availableAt = Label(Scenes.Child(go, "AvailableAt"), "availableAt");

        // The regeneration countdowns show on the map's hero buttons and on the slider's hero cards.
        popup.bobTimerLabel = heroButtons[0].timerLabel;
        popup.hunterTimerLabel = heroButtons[1].timerLabel;
        popup.crashgirlTimerLabel = heroButtons[2].timerLabel;
        // Slides 0 to 2 are BOB, HUNTER and CRASHGIRL, matching heroButtons.
        List<HeroSlide> slides = slider.pages[(int)SliderPopup.SliderPageType.HEROES].heroeSlides;
        popup.bobSlideTimerLabel = slides[0].timerLabel;
        popup.hunterSlideTimerLabel = slides[1].timerLabel;
        popup.crashgirlSlideTimerLabel = slides[2].timerLabel;

        // Weapon slots 1-3 belong to every hero, 4-5 to BOB and HUNTER, 6-8 to CRASHGIRL.
        GameObject buttons = Scenes.Child(go, "WeaponButtons");
        popup.scrollView = Scenes.Child<UIScrollView>(go, "ScrollView");
        // Each weapon number gets a select button under WeaponButtons and an upgrade row in the
        // scroll view. The rows run 180 pixels apart downward, so weapon 8 sits at y = -1260.
        for (int n = 1; n <= 8; n++) {
            GameObject b = Button(buttons, "Weapon" + n, popup, "OnWeaponSelectClick");
            WeaponButton wb = b.AddComponent<WeaponButton>();
            wb.weaponNumber = n;
            Fill(wb);
            Markers(wb, "selected", "tick", "newItem");
            popup.weaponButtons.Add(wb);

            GameObject row = Scenes.Child(popup.scrollView.gameObject, "WeaponUpgrade" + n);
            row.transform.localPosition = new Vector3(0f, -180f * (n - 1), 0f);
            WeaponUpgrade wu = row.AddComponent<WeaponUpgrade>();
            wu.weaponNumber = n;
            GameObject up = Button(row, "UpgradeButton", popup, "OnWeaponUpgradeClick");
            wu.upgradeLabel = Label(up, "upgradeLabel");
            wu.upgradePrice = Label(up, "upgradePrice");
            GameObject early = Button(row, "EarlyAccessButton", popup, "OnEarlyAccessClick");
            wu.earlyAccessLabel = Label(early, "earlyAccessLabel");
            wu.earlyAccessPrice = Label(early, "earlyAccessPrice");
            // The equip button object itself is kept, not only its labels.
            wu.equipButton = Button(row, "EquipButton", popup, "OnEquipButtonClick");
            Fill(wu, true);
            Markers(wu, "fullyUpgraded", "equipped");
            popup.weapons.Add(wu);
        }
        // Fill runs after the explicit labels, so those stay where they were put.
        Fill(popup);
        Markers(popup, "newHpRankItem");

        // Closed: no scale and every part hidden; the popup itself keeps running the regeneration.
        go.transform.localScale = Vector3.zero;
        // The popup stays active, and the screen listing skips it because of its zero scale.
        NGUITools.SetActiveChildren(go, false);
    }

    static void BuildBusPopup(GameObject popups, GameObject root) {
        GameObject go = Popup(popups, "BusPopup");
        BusPopup popup = go.AddComponent<BusPopup>();
        MakePowerupButton(root, "BusButton", PowerupButton.PowerupType.BUS, popup, "OnBusPageClick");
        PlayerLoop.LeaveEmpty(popup, "LM");
        Button(go, "Close", popup, "OnBusPageCloseClick");
        popup._bus = MakeBusSprite(go);
        popup.pStrikes = new List<PowerStrikeUpgrade>();
        for (int i = 0; i < strikes.Length; i++) {
            GameObject row = Scenes.Child(go, strikes[i].ToString());
            // The rows run 150 pixels apart downward, in strikes order.
            row.transform.localPosition = new Vector3(0f, -150f * i, 0f);
            PowerStrikeUpgrade strike = row.AddComponent<PowerStrikeUpgrade>();
            strike._name = strikes[i];
            GameObject up = Button(row, "UpgradeButton", strike, "OnButtonUpgradeClick");
            strike.upgradeLabel = Label(up, "upgradeLabel");
            strike.upgradePrice = Label(up, "upgradePrice");
            // The minigun is open from the start: its row has no early access.
            if (strikes[i] != PowerStrike.Name.MINIGUN) {
                GameObject early = Button(row, "EarlyAccessButton", strike, "OnButtonEarlyAccessClick");
                strike.earlyAccessLabel = Label(early, "earlyAccessLabel");
                strike.earlyAccessPrice = Label(early, "earlyAccessPrice");
            }
            Button(row, "InfoButton", strike, "OnButtonInfoClick");
            // Each row carries its own info popup, which closes through the row's
            // OnInfoPopupCloseClick.
            strike.infoPopup = MakeInfoPopup(row, strikes[i], strike, "OnInfoPopupCloseClick");
            Fill(strike, true);
            Markers(strike, "newItem");
            popup.pStrikes.Add(strike);
        }
    }

    static void BuildWallPopup(GameObject popups, GameObject root) {
        GameObject go = Popup(popups, "WallPopup");
        WallPopup popup = go.AddComponent<WallPopup>();
        MakePowerupButton(root, "WallButton", PowerupButton.PowerupType.WALL, popup, "OnWallPageClick");
        PlayerLoop.LeaveEmpty(popup, "LM");
        Button(go, "Close", popup, "OnButtonCloseClick");
        popup.scrollView = Scenes.Child<UIScrollView>(go, "ScrollView");
        popup.walls = new List<WallUpgrade>();
        popup.wallButtons = new List<DirectionButton>();
        GameObject picks = Scenes.Child(go, "WallButtons");
        for (int n = 1; n <= 5; n++) {
            GameObject row = Scenes.Child(popup.scrollView.gameObject, "Wall" + n);
            // Wall rows lie 700 pixels apart along x. Each also gets a pick button under
            // WallButtons whose page number is the wall's number.
            row.transform.localPosition = new Vector3(700f * (n - 1), 0f, 0f);
            WallUpgrade wall = row.AddComponent<WallUpgrade>();
            wall.wallNumber = n;
            GameObject up = Button(row, "UpgradeButton", wall, "OnButtonUpgradeClick");
            wall.upgradeLabel = Label(up, "upgradeLabel");
            wall.upgradePrice = Label(up, "upgradePrice");
            GameObject early = Button(row, "EarlyAccessButton", wall, "OnButtonEarlyAccessClick");
            wall.earlyAccessLabel = Label(early, "earlyAccessLabel");
            wall.earlyAccessPrice = Label(early, "earlyAccessPrice");
            Fill(wall, true);
            popup.walls.Add(wall);

            popup.wallButtons.Add(MakeDirectionButton(picks, "Wall" + n, n, DirectionButton.Direction.NONE, popup, "OnWallSelectClick"));
        }
        popup.nextButton = MakeDirectionButton(go, "Next", 2, DirectionButton.Direction.NEXT, popup, "OnArrowButtonClick");
        popup.prevButton = MakeDirectionButton(go, "Prev", 0, DirectionButton.Direction.PREV, popup, "OnArrowButtonClick");
    }

    static DirectionButton MakeDirectionButton(GameObject parent, string name, int page, DirectionButton.Direction direction, MonoBehaviour target, string method) {
        DirectionButton button = Button(parent, name, target, method).AddComponent<DirectionButton>();
        button.pageNumber = page;
        button.direction = direction;
        // Each direction button gets two hidden markers, selected and newItem.
        Markers(button, "selected", "newItem");
        return button;
    }

    // The store: the purchase handler with the store popup under it, whose three pages hold the
    // cash packs, the gold packs and the free gold tasks.
    static void BuildStore(GameObject popups) {
        GameObject store = Scenes.Child(popups, "Store");
        // The purchase handler's object stays active; only StorePopup beneath it starts hidden.
        store.AddComponent<UnibillHandler>();
        GameObject go = Popup(store, "StorePopup");
        StorePopup popup = go.AddComponent<StorePopup>();
        Button(go, "Close", popup, "OnButtonCloseClick");
        Button(go, "CashTab", popup, "OnCashPageClick");
        Button(go, "GoldTab", popup, "OnGoldPageClick");
        Button(go, "FreeGoldTab", popup, "OnFreeGoldPageClick");
        Button(go, "RestorePurchases", popup, "OnRestorePurchasesClick");
        popup.scrollView = Scenes.Child<UIScrollView>(go, "ScrollView");
        GameObject cash = Scenes.Child(popup.scrollView.gameObject, "CashPage");
        GameObject gold = Scenes.Child(popup.scrollView.gameObject, "GoldPage");
        GameObject free = Scenes.Child(popup.scrollView.gameObject, "FreeGoldPage");
        popup.pages = new List<Transform> { cash.transform, gold.transform, free.transform };
        for (int i = 0; i < popup.pages.Count; i++) {
            // The pages sit at x = 0 (cash), 1000 (gold) and 2000 (free gold).
            popup.pages[i].localPosition = new Vector3(1000f * i, 0f, 0f);
        }
        foreach (StoreItem.StoreItemType type in Enum.GetValues(typeof(StoreItem.StoreItemType))) {
            // A StoreItemType whose name begins with CASH goes to the cash page, and any other to
            // the gold page. Each button is named after its type.
            bool isCash = type.ToString().StartsWith("CASH");
            GameObject item = Button(isCash ? cash : gold, type.ToString(), popup, "OnStoreItemClick");
            StoreItem pack = item.AddComponent<StoreItem>();
            pack.storeItemType = type;
            Markers(pack, "checkGo");
        }
        foreach (FreeGoldItem.ItemType type in Enum.GetValues(typeof(FreeGoldItem.ItemType))) {
            // Each FreeGoldItem.ItemType gets one task button with a hidden doneGo marker.
            GameObject item = Button(free, type.ToString(), popup, "OnFreeGoldItemClick");
            FreeGoldItem task = item.AddComponent<FreeGoldItem>();
            task.itemType = type;
            Fill(task);
            Markers(task, "doneGo");
        }
    }

    static void BuildConfirmPopup(GameObject popups) {
        GameObject go = Popup(popups, "ConfirmPopup");
        ConfirmPopup popup = go.AddComponent<ConfirmPopup>();
        Fill(popup);
        Button(go, "Yes", popup, "OnButtonYesClick");
        Button(go, "No", popup, "OnButtonNoClick");
    }

    static void BuildTutorialPopup(GameObject popups) {
        GameObject go = Popup(popups, "TutorialPopup");
        TutorialPopup popup = go.AddComponent<TutorialPopup>();
        popup.scrollView = Scenes.Child<UIScrollView>(go, "ScrollView");
        popup.tuts = new List<TutorialPage>();
        for (int n = 1; n <= 5; n++) {
            TutorialPage page = Add<TutorialPage>(popup.scrollView.gameObject, "Page" + n);
            // The five tutorial pages lie 1000 pixels apart along x.
            page.transform.localPosition = new Vector3(1000f * (n - 1), 0f, 0f);
            popup.tuts.Add(page);
        }
        popup.nextButton = MakeSliderButton(go, "Next", SliderButton.Direction.NEXT, popup, "OnSliderButtonClick");
        popup.prevButton = MakeSliderButton(go, "Prev", SliderButton.Direction.PREV, popup, "OnSliderButtonClick");
        popup.closeButton = Button(go, "Close", popup, "OnButtonCloseClick");
    }

    static void BuildFacebookConnectPopup(GameObject popups) {
        GameObject go = Popup(popups, "FacebookConnectPopup");
        FacebookConnectPopup popup = go.AddComponent<FacebookConnectPopup>();
        Button(go, "Close", popup, "OnButtonCloseClick");
        Button(go, "Connect", popup, "OnFacebookConnectClick");
    }

    // Friends' records by tab: mission, chain, damage, kills and survival, each a scroll view with
    // its grid of PlayerItem rows.
    static void BuildRecordsPopup(GameObject popups) {
        GameObject go = Popup(popups, "RecordsPopup");
        RecordsPopup popup = go.AddComponent<RecordsPopup>();
        Button(go, "Close", popup, "OnButtonCloseClick");
        popup.fbConnectButton = Button(go, "FbConnect", popup, "OnFbConnectClick");
        popup.fbInviteButton = Button(go, "Invite", popup, "OnInviteClick");
        // This path is the one Register maps to MakePlayerItem.
        popup.playerItem = Resources.Load<GameObject>(PlayerItemPrefab);

        popup.missionTab = Tab(go, "MissionTab", popup, "OnMissionTabButtonClick");
        popup.chainTab = Tab(go, "ChainTab", popup, "OnChainTabButtonClick");
        popup.damageTab = Tab(go, "DamageTab", popup, "OnDamageTabButtonClick");
        popup.killsTab = Tab(go, "KillsTab", popup, "OnKillsTabButtonClick");
        popup.survivalTab = Tab(go, "SurvivalTab", popup, "OnSurvivalTabButtonClick");

        popup.missionSV = Scenes.Child<UIScrollView>(go, "MissionRecords");
        popup.chainSV = Scenes.Child<UIScrollView>(go, "ChainRecords");
        popup.damageSV = Scenes.Child<UIScrollView>(go, "DamageRecords");
        popup.killsSV = Scenes.Child<UIScrollView>(go, "KillsRecords");
        popup.survivalSV = Scenes.Child<UIScrollView>(go, "SurvivalRecords");
        // Each records scroll view gets a child named Grid holding a RecordsGrid, and the popup
        // keeps both.
        popup.missionGrid = Scenes.Child<RecordsGrid>(popup.missionSV.gameObject, "Grid");
        popup.chainGrid = Scenes.Child<RecordsGrid>(popup.chainSV.gameObject, "Grid");
        popup.damageGrid = Scenes.Child<RecordsGrid>(popup.damageSV.gameObject, "Grid");
        popup.killsGrid = Scenes.Child<RecordsGrid>(popup.killsSV.gameObject, "Grid");
        popup.survivalGrid = Scenes.Child<RecordsGrid>(popup.survivalSV.gameObject, "Grid");
    }

    static UISprite Tab(GameObject parent, string name, MonoBehaviour target, string method) {
        // The tab reuses the sprite Button made, renamed "tab", and is kept as that sprite.
        UISprite tab = Button(parent, name, target, method).GetComponent<UISprite>();
        tab.spriteName = "tab";
        return tab;
    }

    // One row per achievement, in the order of GPGSIds.Achievement. The one-time unlocks (goals
    // 1, 2, 3, of which only the first can be reached) show as simple achievements with their texts
    // set here and no count; the counters show all three tiers.
    static void BuildAchievementsPopup(GameObject popups, GPGSAuthenticate gpgs) {
        GameObject go = Popup(popups, "AchievementsPopup");
        AchievementsPopup popup = go.AddComponent<AchievementsPopup>();
        popup.gpgs = gpgs;
        Button(go, "Close", popup, "OnButtonCloseClick");
        Button(go, "GooglePlay", popup, "OnGplayClick");
        popup.scrollView = Scenes.Child<UIScrollView>(go, "ScrollView");
        Array names = Enum.GetValues(typeof(GPGSIds.Achievement));
        popup.achievements = new Achievement[names.Length];
        // Rows follow the enum's declared order, 160 pixels apart downward.
        for (int i = 0; i < names.Length; i++) {
            GPGSIds.Achievement name = (GPGSIds.Achievement)names.GetValue(i);
            // The row name drops the ACHIEVEMENT_ prefix.
            GameObject row = Scenes.Child(popup.scrollView.gameObject, name.ToString().Replace("ACHIEVEMENT_", string.Empty));
            row.transform.localPosition = new Vector3(0f, -160f * i, 0f);
            Achievement achievement = row.AddComponent<Achievement>();
            achievement.name = name;
            // A third goal entry equal to 3 makes the row SIMPLE; any other value makes it
            // MULTI_INCREMENT.
            achievement.type = GPGSIds.goals[name][2] == 3 ? GPGSIds.AchievementType.SIMPLE : GPGSIds.AchievementType.MULTI_INCREMENT;
            achievement.stars = new UISprite[4];
            GameObject stars = Scenes.Child(row, "Stars");
            for (int s = 0; s < achievement.stars.Length; s++) {
                // Every row gets four grey stars, Star1 to Star4.
                achievement.stars[s] = Sprite(stars, "Star" + (s + 1), "GreyStarIcon");
            }
            GameObject claim = Button(row, "ClaimButton", popup, "OnClaimRewardClick");
            // The row turns its claim on only while a reward waits.
            claim.GetComponent<BoxCollider>().enabled = false;
            achievement.reward = Label(claim, "reward");
            // Fill creates title, description, goal and the reward marks used below, so these must
            // be widget fields of Achievement.
            Fill(achievement);
            if (achievement.type == GPGSIds.AchievementType.SIMPLE) {
                string key = name.ToString().ToLower();
                // The title is formatted with an empty string and the description with the first
                // goal value. The goal count label is then hidden.
                achievement.title.text = string.Format(Localization.Get(key + "_title"), string.Empty);
                achievement.description.text = string.Format(Localization.Get(key + "_description"), GPGSIds.goals[name][0]);
                achievement.goal.gameObject.SetActive(false);
            }
            // The reward and claimed marks show only once the row's script finds them earned.
            foreach (UISprite mark in new UISprite[] { achievement.rewardBg, achievement.rewardAvailable, achievement.checkIcon }) {
                mark.gameObject.SetActive(false);
            }
            popup.achievements[i] = achievement;
        }
    }

    // ---- prefabs -----------------------------------------------------------------------------
    // A friend's pointer on the map, placed on the mission the friend reached.
    static GameObject MakePointer() {
        GameObject go = new GameObject("Pointer");
        // The prefab has the same parts as MyPointer, but isMyPointer is left unset.
        go.AddComponent<UISprite>().spriteName = "pointer";
        Pointer pointer = go.AddComponent<Pointer>();
        pointer.userId = string.Empty;
        pointer.userName = string.Empty;
        pointer.audio = go.AddComponent<AudioSource>();
        pointer.avatar = Scenes.Child<UITexture>(go, "avatar");
        return go;
    }

    static GameObject MakePlayerItem() {
        GameObject go = new GameObject("PlayerItem");
        // The record prefabs are bare objects whose script widgets all come from Fill.
        Fill(go.AddComponent<PlayerItem>());
        return go;
    }

    static GameObject MakePlayerRecord() {
        GameObject go = new GameObject("PlayerRecord");
        Fill(go.AddComponent<PlayerRecord>());
        return go;
    }

    // ---- parts -------------------------------------------------------------------------------
    static T Add<T>(GameObject parent, string name) where T : Component {
        return Scenes.Child<T>(parent, name);
    }

    static UILabel Label(GameObject parent, string name) {
        return Scenes.Child<UILabel>(parent, name);
    }

    static UISprite Sprite(GameObject parent, string name, string spriteName) {
        UISprite sprite = Scenes.Child<UISprite>(parent, name);
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>A button: a sprite with a collider whose click calls target's method.</summary>
    static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method) {
        GameObject go = Scenes.Child(parent, name);
        // Every button starts with the "button" sprite, which some callers then rename.
        go.AddComponent<UISprite>().spriteName = "button";
        Clickable(go, target, method);
        return go;
    }

    static void Clickable(GameObject go, MonoBehaviour target, string method) {
        // A collider is added only when missing, so an object that already has one keeps it.
        if (go.GetComponent<BoxCollider>() == null) {
            go.AddComponent<BoxCollider>();
        }
        UIButton button = go.AddComponent<UIButton>();
        // NGUI's EventDelegate names the handler by string on the target.
        button.onClick.Add(new EventDelegate(target, method));
    }

    static SliderButton MakeSliderButton(GameObject parent, string name, SliderButton.Direction direction, MonoBehaviour target, string method) {
        GameObject go = Button(parent, name, target, method);
        SliderButton button = go.AddComponent<SliderButton>();
        button.direction = direction;
        // Each slider button gets a child label named "Label".
        button.label = Label(go, "Label");
        return button;
    }

    /// <summary>
    /// Gives every empty label, sprite and texture field of a script its own widget, named after
    /// the field. With boxed, each sits in a holder of its own ("rankBox/rank"), for scripts that
    /// show and hide a widget through its parent.
    /// </summary>
    static void Fill(MonoBehaviour script, bool boxed = false) {
        foreach (FieldInfo field in ScriptFields(script.GetType())) {
            // Only UIWidget types qualify, and abstract ones are skipped because AddComponent
            // cannot create them.
            if (!typeof(UIWidget).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract) {
                continue;
            }
            // ReferenceEquals bypasses UnityEngine.Object's == overload, so only a truly null
            // field counts as empty. A field already set keeps its value.
            if (!ReferenceEquals(field.GetValue(script), null)) {
                continue;
            }
            // For a field named rank with boxed set, this creates rankBox/rank. Without boxed,
            // rank sits directly under the script's object.
            GameObject parent = boxed ? Scenes.Child(script.gameObject, field.Name + "Box") : script.gameObject;
            field.SetValue(script, Scenes.Child(parent, field.Name).AddComponent(field.FieldType));
        }
    }

    /// <summary>Hidden objects for a script's markers (a "new" badge, a tick), shown by the script.</summary>
    static void Markers(MonoBehaviour script, params string[] names) {
        foreach (string name in names) {
            GameObject marker = Scenes.Child(script.gameObject, name);
            // Markers start hidden.
            marker.SetActive(false);
            // Field throws ArgumentException when the script has no such field, and the field must
            // accept a GameObject.
            Field(script, name).SetValue(script, marker);
        }
    }

    static FieldInfo Field(MonoBehaviour script, string name) {
        // The first match wins, and fields of derived types come before those of their bases.
        foreach (FieldInfo f in ScriptFields(script.GetType())) {
            if (f.Name == name) {
                return f;
            }
        }
        throw new ArgumentException(script.GetType().Name + " has no field " + name);
    }

    static IEnumerable<FieldInfo> ScriptFields(Type type) {
        // DeclaredOnly lists each level's own fields, so the walk up the base types yields no
        // field twice.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // The walk stops at MonoBehaviour, so Unity's own base classes are not searched.
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
            foreach (FieldInfo f in t.GetFields(flags)) {
                // Public fields and fields marked SerializeField are the ones yielded.
                if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) {
                    yield return f;
                }
            }
        }
    }
}

/// <summary>
/// The hatch's closing clip: once the Animator's "close" is set, the hatch falls (event
/// OnFallDown) and, when shut, ends (event OnFinish), as the clip's animation events do.
/// </summary>
public class MapHatchClip : MonoBehaviour
{
    /// <summary>
    /// These are seconds after close is first seen set.
    /// </summary>
    const float FallDownAt = 0.5f;
    const float FinishAt = 1f;

    Animator animator;
    /// <summary>
    /// A negative value means the hatch is not closing.
    /// </summary>
    float closingSince = -1f;
    bool fellDown;
    bool finished;

    void Awake() {
        // The Animator comes from this object, and BuildHatch adds it before this script.
        animator = GetComponent<Animator>();
    }

    void Update() {
        // Clearing close resets the timer, so setting it again replays the clip from the start.
        if (!animator.GetBool("close")) {
            closingSince = -1f;
            return;
        }
        if (closingSince < 0f) {
            closingSince = Time.time;
            fellDown = false;
            finished = false;
            // On the first frame with close set, the start time is taken, both events are re-armed
            // and the "close" state plays.
            animator.Play("close");
        }
        // With close set at Time.time 10, OnFallDown fires on the first Update at or after 10.5
        // and OnFinish at or after 11. Each fires once per closing.
        if (!fellDown && Time.time - closingSince >= FallDownAt) {
            fellDown = true;
            SendMessage("OnFallDown");
        }
        if (!finished && Time.time - closingSince >= FinishAt) {
            finished = true;
            SendMessage("OnFinish");
        }
    }
}
