using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Unibill;

/// <summary>
/// The store: cash packs, gold packs and free gold tasks, one page each, side by side in a scroll
/// view. storePos picks the page it opens on (0 cash, 1 gold, 2 free gold) and stays where it was
/// left. A pack click starts the purchase; its result arrives through UnibillHandler. A free task
/// click plays a video for gold or cash, or opens a social page and marks the task done.
/// </summary>
public class StorePopup : MonoBehaviour {
    public const string PRODUCT_PREFIX = "com.BelreTix.RollingPixel.";
    public const string REWARDED_VIDEO = "rewardedVideo";

    private LevelManager LM;

    public UIScrollView scrollView;
    public List<Transform> pages = new List<Transform>();
    public int storePos;
    public bool initStorePopup;

    // Social pages opened by the like and follow tasks, in FreeGoldItem.ItemType order from
    // LIKE_RB.
    public string likeRbUrl = "https://social.example/rb/like";
    public string likeRipUrl = "https://social.example/rip/like";
    public string followRbUrl = "https://social.example/rb/follow";
    public string followRipUrl = "https://social.example/rip/follow";

    private FreeGoldItem videoItem;

    public bool show {
        set {
            if (value) {
                gameObject.SetActive(true);
                transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
                initStorePopup = false;
                ShowPage(storePos, 1000f);
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    void Awake() {
        LM = LevelManager.Instance;
    }

    void Update() {
        if (initStorePopup || !LM.LMLoaded) {
            return;
        }
        // Every item reads its bought or done state again on its next frame.
        foreach (StoreItem item in GetComponentsInChildren<StoreItem>()) {
            item.initStoreItem = false;
        }
        foreach (FreeGoldItem item in GetComponentsInChildren<FreeGoldItem>()) {
            item.initGoldItem = false;
        }
        initStorePopup = true;
    }

    public void OnButtonCloseClick() {
        LM.PlaySingleShot(PopupClose());
        show = false;
    }

    public void OnCashPageClick() {
        LM.PlaySingleShot(ButtonClick());
        ShowPage(0, 8f);
    }

    public void OnGoldPageClick() {
        LM.PlaySingleShot(ButtonClick());
        ShowPage(1, 8f);
    }

    public void OnFreeGoldPageClick() {
        LM.PlaySingleShot(ButtonClick());
        ShowPage(2, 8f);
    }

    /// <summary>
    /// A pack was clicked: its purchase starts, and UnibillHandler pays it out or reports the
    /// failure.
    /// </summary>
    public void OnStoreItemClick() {
        LM.PlaySingleShot(ButtonClick());
        StoreItem item = UIButton.current.GetComponentInParent<StoreItem>();
        if (item == null) {
            return;
        }
        Unibiller.initiatePurchase(ProductId(item.storeItemType));
    }

    public void OnRestorePurchasesClick() {
        LM.PlaySingleShot(ButtonClick());
        Unibiller.restoreTransactions();
    }

    /// <summary>
    /// A free task was clicked. Video tasks pay when the video is watched to the end; like and
    /// follow tasks open the page and are done from then on.
    /// </summary>
    public void OnFreeGoldItemClick() {
        LM.PlaySingleShot(ButtonClick());
        FreeGoldItem item = UIButton.current.GetComponentInParent<FreeGoldItem>();
        if (item == null) {
            return;
        }
        switch (item.itemType) {
            case FreeGoldItem.ItemType.WATCH_VIDEO_GOLD:
            case FreeGoldItem.ItemType.WATCH_VIDEO_CASH:
                if (!Advertisement.IsReady(REWARDED_VIDEO)) {
                    LM.popupContainer.messagePopup.message.text = Localization.Get("VIDEO_NOT_AVAILABLE");
                    LM.popupContainer.messagePopup.show = true;
                    return;
                }
                videoItem = item;
                Advertisement.Show(REWARDED_VIDEO, new ShowOptions {
                    resultCallback = OnVideoResult
                });
                break;
            default:
                Application.OpenURL(SocialUrl(item.itemType));
                EncryptedPlayerPrefs.SetInt(item.itemType.ToString().ToLower(), 1);
                item.initGoldItem = false;
                break;
        }
    }

    /// <summary>
    /// Pays a watched video: gold or cash, more the further the player has come on the map.
    /// </summary>
    public void OnVideoResult(ShowResult result) {
        FreeGoldItem item = videoItem;
        videoItem = null;
        if (item == null || result != ShowResult.Finished) {
            return;
        }

        int lastLevel = EncryptedPlayerPrefs.GetInt(EPPrefs.ACHIEVED_LEVEL, 1);
        if (item.itemType == FreeGoldItem.ItemType.WATCH_VIDEO_CASH) {
            string cashKey = GameManager.playerPrefsData[PlayerPrefsItem.KEY_CASH];
            int cash = EncryptedPlayerPrefs.GetInt(cashKey, 0) + LM.GetZombucksRewardForVideo(lastLevel);
            EncryptedPlayerPrefs.SetInt(cashKey, cash);
            if (LM.mapUiElms != null) {
                LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
            }
        } else {
            string goldKey = GameManager.playerPrefsData[PlayerPrefsItem.KEY_GOLD];
            int gold = EncryptedPlayerPrefs.GetInt(goldKey, 0) + LM.GetGoldRewardForVideo(lastLevel);
            EncryptedPlayerPrefs.SetInt(goldKey, gold);
            if (LM.mapUiElms != null) {
                LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
            }
        }
        item.initGoldItem = false;
    }

    /// <summary>
    /// The store product sold by an item. The remove-ads product is the store's one lasting
    /// purchase, shown by the AUTORECOVER item and reset with it on a restore.
    /// </summary>
    public static string ProductId(StoreItem.StoreItemType type) {
        switch (type) {
            case StoreItem.StoreItemType.AUTORECOVER: return PRODUCT_PREFIX + "RemoveAds";
            case StoreItem.StoreItemType.GOLD_10000: return PRODUCT_PREFIX + "10000Gold";
            // The 25000 pack is sold as 35000: UnibillHandler adds 35000 for it.
            case StoreItem.StoreItemType.GOLD_35000: return PRODUCT_PREFIX + "25000Gold";
            case StoreItem.StoreItemType.GOLD_50000: return PRODUCT_PREFIX + "50000Gold";
            case StoreItem.StoreItemType.GOLD_120000: return PRODUCT_PREFIX + "120000Gold";
            case StoreItem.StoreItemType.GOLD_250000: return PRODUCT_PREFIX + "250000Gold";
            case StoreItem.StoreItemType.CASH_100: return PRODUCT_PREFIX + "100Coins";
            case StoreItem.StoreItemType.CASH_300: return PRODUCT_PREFIX + "300Coins";
            case StoreItem.StoreItemType.CASH_500: return PRODUCT_PREFIX + "500Coins";
            case StoreItem.StoreItemType.CASH_1200: return PRODUCT_PREFIX + "1200Coins";
            default: return PRODUCT_PREFIX + "2600Coins";
        }
    }

    private string SocialUrl(FreeGoldItem.ItemType type) {
        switch (type) {
            case FreeGoldItem.ItemType.LIKE_RB: return likeRbUrl;
            case FreeGoldItem.ItemType.LIKE_RIP: return likeRipUrl;
            case FreeGoldItem.ItemType.FOLLOW_RB: return followRbUrl;
            default: return followRipUrl;
        }
    }

    private void ShowPage(int index, float strength) {
        if (index < 0 || index >= pages.Count || pages[index] == null) {
            return;
        }
        storePos = index;
        SpringPanel.Begin(scrollView.gameObject, -pages[index].localPosition, strength);
    }

    private AudioClip ButtonClick() {
        return (LM.mapLevelData != null) ? LM.mapLevelData.buttonClick : LM.levelData.buttonClick;
    }

    private AudioClip PopupClose() {
        return (LM.mapLevelData != null) ? LM.mapLevelData.popupClose : LM.levelData.popupClose;
    }
}
