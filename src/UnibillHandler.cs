/*
 * Connects the Unibill billing library's events to the game's saved currency and its UI. Start
 * attaches five handlers and then initialises the biller; OnDisable detaches the same five. When a
 * purchase completes, onPurchased maps the item id to a reward, adds it to values kept in
 * EncryptedPlayerPrefs, refreshes the map labels through the LevelManager singleton, and shows a
 * message popup. onTransactionsRestored sets a flag that the remove-ads branch of onPurchased
 * reads and clears, so a restored purchase shows a restore message instead. Failures show a cancel
 * or failure popup, while readiness and deferral are only logged.
 */
using UnityEngine;
using Unibill;

public class UnibillHandler : MonoBehaviour {
    /// <summary>
    /// Taken from LevelManager.Instance in Start. The purchase and failure handlers use it without
    /// a null check, so they rely on Start having run first.
    /// </summary>
    LevelManager LM;
	// Use this for initialization
	void Start () {
        // Handlers are attached before Initialise is called, so events raised during
        // initialisation already reach them.
        Unibiller.onBillerReady += onBillerReady;
		
		Unibiller.onPurchaseCompleteEvent += onPurchased;
		Unibiller.onPurchaseFailed += onFailed;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
		Unibiller.onPurchaseDeferred += onDeferred;

        //put this here to dump SKU to monos at the right time. 
 		Unibiller.Initialise(null);
        LM = LevelManager.Instance;
    }
	
    void OnDisable(){
        // The Unibiller events are static, so without this removal a disabled or destroyed handler
        // would still be called by later billing events.
        Unibiller.onBillerReady -= onBillerReady;
		
		Unibiller.onPurchaseCompleteEvent -= onPurchased;
		Unibiller.onPurchaseFailed -= onFailed;
		Unibiller.onTransactionsRestored -= onTransactionsRestored;
		Unibiller.onPurchaseDeferred -= onDeferred;
	}
	private void onBillerReady(UnibillState state) {
        Debug.Log("onBillerReady:" + state);
	}


    /// <summary>
    /// Written only by onTransactionsRestored. It is read and reset only in the remove-ads branch
    /// of onPurchased.
    /// </summary>
    bool transactionRestored;
	private void onTransactionsRestored (bool success) {
        Debug.Log("onTransactionsRestored");
        // Holds the restore result, so a failed restore leaves the flag false.
        transactionRestored = success;

	}

	private void onPurchased(PurchaseEvent e) {
        int cash, gold, money;
        StoreItem[] sis;
        // An id that matches no case grants nothing but still falls through to the "Purchase
        // Complete" popup at the end.
        switch (e.PurchasedItem.Id)
        {
            case "com.BelreTix.RollingPixel.RemoveAds":
                // The flag is written before the restore check, so both a fresh purchase and a
                // restored one remove ads.
                EncryptedPlayerPrefs.SetInt("RemoveAds", 1);
                if (transactionRestored)
                {
                    LM.popupContainer.messagePopup.message.text = Localization.Get("Restore Complete");
                    LM.popupContainer.messagePopup.show = true;
                    transactionRestored = false;
                    // After a restore, initStoreItem is cleared on every StoreItem under this
                    // object. The return then skips the "Purchase Complete" popup below.
                    sis = GetComponentsInChildren<StoreItem>();
                    for (int i = 0; i < sis.Length; i++)
                    {
                        sis[i].initStoreItem = false;
                    }
                    return;
                }
                break;
            case "com.BelreTix.RollingPixel.100Coins":
                // Each coin pack reads "cash" (default 0), adds the pack size and saves the result
                // before animating the label. For example, 250 stored cash plus the 100 pack saves
                // and shows 350.
                cash = EncryptedPlayerPrefs.GetInt("cash", 0);
                cash += 100;
                EncryptedPlayerPrefs.SetInt("cash", cash);
                LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
                break;
            case "com.BelreTix.RollingPixel.300Coins":
                cash = EncryptedPlayerPrefs.GetInt("cash", 0);
                cash += 300;
                EncryptedPlayerPrefs.SetInt("cash", cash);
                LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
                break;
            case "com.BelreTix.RollingPixel.500Coins":
                cash = EncryptedPlayerPrefs.GetInt("cash", 0);
                cash += 500;
                EncryptedPlayerPrefs.SetInt("cash", cash);
                LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
                break;
            case "com.BelreTix.RollingPixel.1200Coins":
                cash = EncryptedPlayerPrefs.GetInt("cash", 0);
                cash += 1200;
                EncryptedPlayerPrefs.SetInt("cash", cash);
                LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
                break;
            case "com.BelreTix.RollingPixel.2600Coins":
                cash = EncryptedPlayerPrefs.GetInt("cash", 0);
                cash += 2600;
                EncryptedPlayerPrefs.SetInt("cash", cash);
                LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
                break;
            case "com.BelreTix.RollingPixel.10000Gold":
                // Gold packs update the "gold" balance and the label, and also a separate running
                // total stored under the achievement's name.
                gold = EncryptedPlayerPrefs.GetInt("gold", 0);
                gold += 10000;
                EncryptedPlayerPrefs.SetInt("gold", gold);
                LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
                // The running total is read with default 0. With 0 stored, the 10000 pack gives
                // money = 10000.
                money = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0);
                money += 10000;
                // The flag below is written only when the new total reaches the first entry of the
                // achievement's goals and that achievement's "_Unlocked" key is still 0.
                if (money >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Unlocked", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("Unlocked", 1);
                }
                // Saves the new total, marks it as counted, and records this pack's amount under
                // the "_value" key.
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), money);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Counted", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_value", 10000);
                break;
            case "com.BelreTix.RollingPixel.25000Gold":
                gold = EncryptedPlayerPrefs.GetInt("gold", 0);
                gold += 35000;
                EncryptedPlayerPrefs.SetInt("gold", gold);
                LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
                // Same steps as the 10000 pack, with its own amount added to both the balance and
                // the achievement total.
                money = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0);
                money += 35000;
                if (money >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Unlocked", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("Unlocked", 1);
                }
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), money);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Counted", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_value", 35000);
                break;
            case "com.BelreTix.RollingPixel.50000Gold":
                gold = EncryptedPlayerPrefs.GetInt("gold", 0);
                gold += 50000;
                EncryptedPlayerPrefs.SetInt("gold", gold);
                LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
                // Same steps, adding 50000.
                money = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0);
                money += 50000;
                if (money >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Unlocked", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("Unlocked", 1);
                }
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), money);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Counted", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_value", 50000);
                break;
            case "com.BelreTix.RollingPixel.120000Gold":
                gold = EncryptedPlayerPrefs.GetInt("gold", 0);
                gold += 120000;
                EncryptedPlayerPrefs.SetInt("gold", gold);
                LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
                // Same steps, adding 120000.
                money = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0);
                money += 120000;
                if (money >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Unlocked", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("Unlocked", 1);
                }
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), money);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Counted", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_value", 120000);
                break;
            case "com.BelreTix.RollingPixel.250000Gold":
                gold = EncryptedPlayerPrefs.GetInt("gold", 0);
                gold += 250000;
                EncryptedPlayerPrefs.SetInt("gold", gold);
                LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
                // Same steps, adding 250000.
                money = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0);
                money += 250000;
                if (money >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Unlocked", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("Unlocked", 1);
                }
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), money);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_Counted", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_value", 250000);
                break;
        }

        // Shared tail for every case that breaks out of the switch, including an unknown id and a
        // remove-ads purchase that is not a restore.
        LM.popupContainer.messagePopup.message.text = Localization.Get("Purchase Complete");
        LM.popupContainer.messagePopup.show = true;
	}

	private void onDeferred (PurchasableItem item) {
		// A deferred purchase is only logged. No reward is granted here; onPurchased grants it if
		// a completion event arrives later.
		Debug.Log("onDeferred:"+item.Id);
	}

	private void onFailed (PurchaseFailedEvent obj) {
        Debug.Log("onFailed:" + obj.PurchasedItem.Id);
        // Only USER_CANCELLED gets its own text. Every other reason shows the generic retry
        // message.
        switch(obj.Reason)
        {
            case PurchaseFailureReason.USER_CANCELLED:
                LM.popupContainer.messagePopup.message.text = Localization.Get("Cancelled Purchase!");
                break;
            default:
                LM.popupContainer.messagePopup.message.text = Localization.Get("Purchase Failed. Try Again !");
                break;
        }
        // The popup is shown for every failure, whatever the reason.
        LM.popupContainer.messagePopup.show = true;
	}
}
