using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// One page of the mission preparation slider. When the slider opens it clears initSliderPage,
/// and the page then asks its slides to redraw: the records, the hero order, the bus strikes,
/// the wall or the top gun. The heroes page also keeps the order the player drags the heroes in,
/// and the bus page pays out the strike charge won by watching a video.
/// </summary>
public class SliderPage : MonoBehaviour {
    public const string VIDEO_ZONE = "Video";
    public const string REWARDED_VIDEO = "rewardedVideo";
    public const string SELECTED_HERO = "SELECTED_HERO";

    private LevelManager LM;

    public SliderPopup.SliderPageType pageType;
    public bool initSliderPage;
    public List<HeroSlide> heroeSlides = new List<HeroSlide>();
    public BusSprite _bus;

    /// <summary>
    /// The strike a video is being watched for; NONE when no video is pending.
    /// </summary>
    public PowerStrike.Name currentPower = PowerStrike.Name.NONE;

    /// <summary>
    /// True when either ad network has a video ready, which is what the strike slides try.
    /// </summary>
    public bool isVideoAvailable {
        get {
            return ADCAdManager.IsVideoAvailableByZoneKey(VIDEO_ZONE) || Advertisement.IsReady(REWARDED_VIDEO);
        }
    }

    /// <summary>
    /// Prefs key of a hero's place in the line-up, 1 being the first.
    /// </summary>
    public static string HeroOrderKey(Hero.Name hero) {
        return hero.ToString().ToLower() + "_order";
    }

    /// <summary>
    /// A hero's saved place in the line-up; heroes never ordered keep their roster order.
    /// </summary>
    public static int GetHeroOrder(Hero.Name hero) {
        return EncryptedPlayerPrefs.GetInt(HeroOrderKey(hero), (int)hero + 1);
    }

    void Awake() {
        LM = LevelManager.Instance;

        // A page's own hero cards, strike slides and bus picture are the ones under it, and they
        // report to this page.
        if (heroeSlides.Count == 0) {
            heroeSlides.AddRange(GetComponentsInChildren<HeroSlide>());
        }
        foreach (HeroSlide slide in heroeSlides) {
            slide.sliderPage = this;
        }
        foreach (PowerStrikeSlide strike in GetComponentsInChildren<PowerStrikeSlide>()) {
            strike.busPage = this;
        }
        BusSprite ownBus = GetComponentInChildren<BusSprite>();
        if (ownBus != null) {
            _bus = ownBus;
        }
        // The strike slides try the zone's video first; its result pays out here as well.
        if (pageType == SliderPopup.SliderPageType.BUS) {
            ADCAdManager.onVideoFinished = OnUnityAdsResult;
        }
    }

    void Update() {
        if (initSliderPage || !LM.LMLoaded) {
            return;
        }

        switch (pageType) {
            case SliderPopup.SliderPageType.RECORDS:
                foreach (RecordsSlide records in GetComponentsInChildren<RecordsSlide>()) {
                    records.initRecordsSlide = false;
                }
                break;
            case SliderPopup.SliderPageType.HEROES:
                LoadHeroesSortingOrder();
                break;
            case SliderPopup.SliderPageType.BUS:
                currentPower = PowerStrike.Name.NONE;
                RedrawPowerStrikes();
                break;
            case SliderPopup.SliderPageType.WALL:
                foreach (WallSlide wall in GetComponentsInChildren<WallSlide>()) {
                    wall.startInit = true;
                }
                break;
            case SliderPopup.SliderPageType.TOP_GUN:
                foreach (TopGunSlide topGun in GetComponentsInChildren<TopGunSlide>()) {
                    topGun.startInit = true;
                }
                break;
        }
        initSliderPage = true;
    }

    /// <summary>
    /// Saves each shown hero card's order, set from the grid after a drag. The first hero becomes the
    /// selected one, whose weapons the top gun page offers.
    /// </summary>
    public void SaveHeroesSortingOrder() {
        HeroSlide first = null;
        foreach (HeroSlide slide in heroeSlides) {
            if (!slide.gameObject.activeSelf) {
                continue;
            }
            EncryptedPlayerPrefs.SetInt(HeroOrderKey(slide.heroName), slide.order);
            if (first == null || slide.order < first.order) {
                first = slide;
            }
        }
        if (first == null) {
            return;
        }

        EncryptedPlayerPrefs.SetString(SELECTED_HERO, first.heroName.ToString().ToLower());
        foreach (HeroSlide slide in heroeSlides) {
            slide.heroActiveState = slide == first;
        }

        // The top gun page shows the selected hero, so it redraws on its next frame.
        SliderPopup slider = GetComponentInParent<SliderPopup>();
        if (slider != null) {
            SliderPage topGunPage = slider.pages.Find((page) => page.pageType == SliderPopup.SliderPageType.TOP_GUN);
            if (topGunPage != null) {
                topGunPage.initSliderPage = false;
            }
        }
    }

    /// <summary>
    /// Result of the rewarded video started by a strike slide: a finished video charges the strike
    /// chosen in currentPower for the next mission, as buying the charge with gold does.
    /// </summary>
    public void OnUnityAdsResult(ShowResult result) {
        PowerStrike.Name power = currentPower;
        currentPower = PowerStrike.Name.NONE;

        if (power == PowerStrike.Name.NONE) {
            return;
        }
        if (result != ShowResult.Finished) {
            Debug.Log("Video not finished: " + result + ", " + power + " stays uncharged");
            return;
        }

        EncryptedPlayerPrefs.SetInt(power.ToString().ToLower() + "_used", 1);
        RedrawPowerStrikes();
    }

    private void LoadHeroesSortingOrder() {
        HeroSlide first = null;
        foreach (HeroSlide slide in heroeSlides) {
            // Only the heroes that the map counts as unlocked are shown, as only they fight.
            slide.gameObject.SetActive(Hero.IsUnlocked(slide.heroName));
            slide.order = GetHeroOrder(slide.heroName);
            slide.initHeroSlide = false;
            if (slide.gameObject.activeSelf && (first == null || slide.order < first.order)) {
                first = slide;
            }
        }
        foreach (HeroSlide slide in heroeSlides) {
            slide.heroActiveState = slide == first;
        }

        UIGrid grid = GetComponentInChildren<UIGrid>();
        if (grid != null) {
            grid.sorting = UIGrid.Sorting.Custom;
            grid.Reposition();
        }
    }

    private void RedrawPowerStrikes() {
        foreach (PowerStrikeSlide strike in GetComponentsInChildren<PowerStrikeSlide>()) {
            strike.startInit = true;
        }
    }
}
