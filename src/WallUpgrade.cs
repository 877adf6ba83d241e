/*
 * Drives one row of a wall-upgrade list. After startInit is set, the next Update reads the wall's
 * stats from Wall.GetWallParameters and the player's mission progress. It then puts the row into
 * one of four states: in use, outdated, open for upgrade, or locked with an early-access offer.
 * The two click handlers charge gold or cash stored in EncryptedPlayerPrefs, raise the shared
 * wallPopup.rank by one, save it as current_wall and as the builder achievement rank, and play
 * sounds. The cashButtonState and goldButtonState setters keep each button's collider and colours
 * in step with whether it may be pressed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WallUpgrade : MonoBehaviour
{

    /// <summary>
    /// Rank this row stands for. It is compared with wallPopup.rank to pick the row's state and is
    /// the key passed to Wall.GetWallParameters.
    /// </summary>
    public int						wallNumber;

    public WallPopup				wallPopup;
                                    
    public UILabel					rank;
    public UILabel					hp;
    public UILabel					damage;

    public UILabel					earlyAccessLabel;
    public UILabel					earlyAccessPrice;

    public UILabel					upgradeLabel;
    public UILabel					upgradePrice;

    public UILabel					opensAtMission;

    public UILabel					inUse;
    public UILabel					outdated;

    /// <summary>
    /// One-shot refresh flag: while it is true, the next Update redraws the row and then clears it,
    /// so the row is only recomputed when something sets it again.
    /// </summary>
    public bool						startInit;


    /// <summary>
    /// Gold tones style the upgrade button for walls below 5, which are paid in gold. Each trio
    /// holds a light tone for price text, a dark tone for label text, and a muted tone for the
    /// disabled state.
    /// </summary>
    Color32							lightGold = new Color32(253, 221, 130, 255);
    Color32							darkGold = new Color32(253, 143, 75, 255);
    Color32                         disabledGold = new Color32(207, 186, 110, 255);

    /// <summary>
    /// Green tones style the buttons paid in cash: the early-access button, and the upgrade button
    /// for wall 5 and up.
    /// </summary>
    Color32							lightGreen = new Color32(201, 253, 130, 255);
    Color32							darkGreen = new Color32(185, 253, 75, 255);
    Color32                         disabledGreen = new Color32(148, 202, 60, 255);


    void Start ()
    {

    }

    /// <summary>
    /// The refresh runs in Update, gated by startInit, so the row can be redrawn at any point after
    /// the rank or progress changes, not only when the object starts.
    /// </summary>
    void Update ()
    {

		if (startInit)
        {

            // Highest mission reached, defaulting to 1 when nothing is stored; it is compared with
            // the wall's missionRequirement below.
            int mission = EncryptedPlayerPrefs.GetInt("lastlevelpointer", 1);


            Dictionary<string, float>						wallParameters = new Dictionary<string, float>();
				
            wallParameters = Wall.GetWallParameters(wallNumber);

            rank.text = wallNumber.ToString();
            hp.text = wallParameters["hp"].ToString();
            damage.text = wallParameters["damage"].ToString();

            upgradePrice.text = wallParameters["goldPerUpgrade"].ToString();
            earlyAccessPrice.text = wallParameters["goldPerEarlyAccess"].ToString();

            
            // Row for the wall currently owned: only the in-use marker stays visible, and no
            // purchase option is shown.
            if (wallPopup.rank == wallNumber)
            {

                inUse.transform.parent.gameObject.SetActive(true);
                outdated.transform.parent.gameObject.SetActive(false);

                earlyAccessLabel.transform.parent.gameObject.SetActive(false);

                opensAtMission.transform.parent.gameObject.SetActive(false);

                upgradePrice.transform.parent.gameObject.SetActive(false);


            }
            else
            {

                inUse.transform.parent.gameObject.SetActive(false);

                // Rows below the current rank are outdated and offer nothing to buy.
                if  (wallPopup.rank > wallNumber)
                {

                    outdated.transform.parent.gameObject.SetActive(true);

                    earlyAccessLabel.transform.parent.gameObject.SetActive(false);

                    opensAtMission.transform.parent.gameObject.SetActive(false);

                    upgradePrice.transform.parent.gameObject.SetActive(false);

                }
                else
                {
                
                    outdated.transform.parent.gameObject.SetActive(false);


                    // The +1 means a wall counts as open one mission early, e.g. lastlevelpointer 4
                    // opens a wall whose missionRequirement is 5.
                    if (mission + 1 >= wallParameters["missionRequirement"])
                    {

                        earlyAccessLabel.transform.parent.gameObject.SetActive(false);

                        opensAtMission.transform.parent.gameObject.SetActive(false);

                        upgradePrice.transform.parent.gameObject.SetActive(true);

                        // In this branch wallNumber is above rank, so the test passes only for the
                        // very next wall. For example, rank 2 enables wall 3 but leaves wall 4
                        // greyed out, so upgrades go one step at a time.
                        if (wallNumber - wallPopup.rank <= 1)
                        {

                            goldButtonState = true;

                        }
                        else
                        {

                            goldButtonState = false;

                        }

                    }
                    else
                    {

                        earlyAccessLabel.transform.parent.gameObject.SetActive(true);

                        // Wall 1 has no previous wall to check, so its early-access button keeps
                        // whatever state it last had.
                        if (wallNumber > 1)
                        {

                            Dictionary<string, float>					previousWallParameters = new Dictionary<string, float>();
	                    
                            previousWallParameters = Wall.GetWallParameters(wallNumber - 1);

                            // Early access needs the previous wall's mission reached and this to
                            // be the next wall, e.g. wall 4 with rank 3 needs lastlevelpointer at
                            // least wall 3's requirement.
                            if (mission >= previousWallParameters["missionRequirement"] && wallNumber - wallPopup.rank <= 1)
                            {

                                cashButtonState = true;

                            }
                            else
                            {

                                cashButtonState = false;

                            }

                        }

                        upgradePrice.transform.parent.gameObject.SetActive(false);

                        opensAtMission.transform.parent.gameObject.SetActive(true);
                        // The localized text is a format string whose first placeholder receives
                        // the mission requirement.
                        opensAtMission.text = string.Format(Localization.Get("label_wall_upgrade_opens_at"), wallParameters["missionRequirement"]);

                    }

                }

            }
            
			startInit = false;

		}
	
	}

    /// <summary>
    /// Buys the wall one rank above the current one. The row clicked does not matter, since both
    /// the cost and the new rank come from wallPopup.rank + 1. At rank 5 it returns right after the
    /// click sound.
    /// </summary>
    public void OnButtonUpgradeClick()
    {

        wallPopup.LM.PlaySingleShot(wallPopup.LM.mapLevelData.buttonClick);
    
        int										rank = wallPopup.rank;

        if (rank == 5)
        {

            return;

        }

        rank++;


        int										cash = EncryptedPlayerPrefs.GetInt("cash", 0);

        int										gold = EncryptedPlayerPrefs.GetInt("gold", 0);


        Dictionary<string, float>				wallParameters = new Dictionary<string, float>();

        wallParameters = Wall.GetWallParameters(rank);


        // Ranks 5 and up are charged from cash and lower ranks from gold, both at the
        // goldPerUpgrade price; for example, going from rank 4 to 5 spends cash.
        if (rank >= 5)
        {

            // Too little money shows the not-enough-money popup pointing at the matching shop, and
            // it returns before anything is saved, so the rank and balances stay unchanged.
            if (wallParameters["goldPerUpgrade"] > cash)
            {

                wallPopup.LM.popupContainer.messagePopup.message.text = Localization.Get("label_wall_upgrade_not_enough_money");

                wallPopup.LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;
	
                wallPopup.LM.popupContainer.messagePopup.show = true;

                return;

            }

            // The float price is cast to int before it is subtracted and written back.
            cash -= (int)wallParameters["goldPerUpgrade"];

            EncryptedPlayerPrefs.SetInt("cash", cash);

            wallPopup.LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);

        }
        else
        {

            if (wallParameters["goldPerUpgrade"] > gold)
            {

                wallPopup.LM.popupContainer.messagePopup.message.text = Localization.Get("label_wall_upgrade_not_enough_money");

                wallPopup.LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;
	
                wallPopup.LM.popupContainer.messagePopup.show = true;

                return;

            }

            gold -= (int)wallParameters["goldPerUpgrade"];

            EncryptedPlayerPrefs.SetInt("gold", gold);

            wallPopup.LM.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);

        }


        var builderRank = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString(), 0);

        // Matches when the new rank reaches any of the three builder goals that the stored builder
        // rank had not yet reached. For example, with a goal of 3, builderRank 2 and rank 3 match,
        // while a later purchase with builderRank already 3 does not.
        if ((builderRank < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][0] && rank >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][0])
            || (builderRank < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][1] && rank >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][1])
            || (builderRank < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][2] && rank >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][2]))
        {

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + "_v_CLk9GPEJ3R1b2eMk", 0);

            EncryptedPlayerPrefs.SetInt("achievementsChanged", 1);

            string												code;

            // The suffix picked here depends on the new rank and becomes part of the key of the
            // flag saved below.
            if (rank == 1)
            {

                code = "_D9ps";

            }
            else if (rank == 3)
            {

                code = "_BUILDER_CODE_3";

            }
            else
            {

                code = "_BUILDER_CODE";

            }
		
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + code + "_GsjiTt6B_dDvFM18hz", 1);

            // Resetting init on the scene's GPGSAuthenticate goes with the achievementsChanged
            // flag set above; FindObjectOfType returns null when no such active object exists.
            UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;

        }

        // Saved after the check, so a goal already reached cannot match again on a later purchase.
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString(), rank);


        // Changing the shared rank alters the comparison that any row reading wallPopup.rank makes
        // on its next refresh; current_wall keeps the new rank across sessions.
        wallPopup.rank = rank;

        EncryptedPlayerPrefs.SetInt("current_wall", rank);

        wallPopup.initWallUpgrade = false;


        wallPopup.LM.PlaySingleShot(wallPopup.LM.mapLevelData.weaponUpgrade);

    }

    /// <summary>
    /// Buys the next wall before its mission requirement is met. The flow matches
    /// OnButtonUpgradeClick, but it is always paid in cash at goldPerEarlyAccess, with the same
    /// rank-5 cap.
    /// </summary>
    public void OnButtonEarlyAccessClick()
    {

        wallPopup.LM.PlaySingleShot(wallPopup.LM.mapLevelData.buttonClick);

        int										rank = wallPopup.rank;

        if (rank == 5)
        {

            return;

        }

        rank++;

        
        Dictionary<string, float>					wallParameters = new Dictionary<string, float>();
	                                                
        wallParameters = Wall.GetWallParameters(rank);

        
        int											cash = EncryptedPlayerPrefs.GetInt("cash", 0);


        if (wallParameters["goldPerEarlyAccess"] > cash)
        {

            wallPopup.LM.popupContainer.messagePopup.message.text = Localization.Get("label_wall_upgrade_not_enough_money");
                    
            wallPopup.LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;
	
            wallPopup.LM.popupContainer.messagePopup.show = true;

            return;

        }

        cash -= (int)wallParameters["goldPerEarlyAccess"];

        EncryptedPlayerPrefs.SetInt("cash", cash);

        wallPopup.LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);


        var builderRank = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString(), 0);

        // Same goal-reaching test as in the upgrade path. Here, the flag saved after this block
        // has no rank-based suffix and is written on every early-access purchase, not only when a
        // goal is reached.
        if ((builderRank < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][0] && rank >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][0])
            || (builderRank < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][1] && rank >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][1])
            || (builderRank < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][2] && rank >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER][2]))
        {

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + "_v_CLk9GPEJ3R1b2eMk", 0);

            EncryptedPlayerPrefs.SetInt("achievementsChanged", 1);

            UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;

        }

        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString(), rank);

        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + "_GsjiTt6B_dDvFM18hz", 1);


        wallPopup.rank = rank;

        EncryptedPlayerPrefs.SetInt("current_wall", rank);

        wallPopup.initWallUpgrade = false;


        wallPopup.LM.PlaySingleShot(wallPopup.LM.mapLevelData.weaponUpgrade);
        
    }

    bool									_cashButtonState;

    /// <summary>
    /// Setting this toggles the early-access button: the collider turns clicks on or off, and the
    /// price, label and background sprite switch between the green tones and greyed colours.
    /// </summary>
    bool cashButtonState
    {

        get
        {
            return _cashButtonState;
        }

        set
        {
            _cashButtonState = value;

            if (value == false)
            {

                earlyAccessPrice.transform.parent.GetComponent<Collider>().enabled = false;

                earlyAccessPrice.color = disabledGreen;

                earlyAccessPrice.transform.parent.GetComponent<UISprite>().color = Color.grey;

                earlyAccessLabel.color = disabledGreen;

            }
            else
            {

                earlyAccessPrice.transform.parent.GetComponent<Collider>().enabled = true;

                earlyAccessPrice.color = lightGreen;

                earlyAccessPrice.transform.parent.GetComponent<UISprite>().color = Color.white;

                earlyAccessLabel.color = darkGreen;
				
            }

        }

    }

    bool									_goldButtonState;

    /// <summary>
    /// Setting this toggles the upgrade button the same way. It picks gold tones for walls below 5
    /// and green for 5 and up, matching the currency OnButtonUpgradeClick charges for that rank.
    /// </summary>
    bool goldButtonState
    {

        get
        {
            return _goldButtonState;
        }

        set
        {
            _goldButtonState = value;

            if (value == false)
            {

                upgradePrice.transform.parent.GetComponent<Collider>().enabled = false;

                if (wallNumber < 5)
                {

                    upgradePrice.color = disabledGold;

                    upgradeLabel.color = disabledGold;

                }
                else
                {

                    upgradePrice.color = disabledGreen;

                    upgradeLabel.color = disabledGreen;

                }

                upgradePrice.transform.parent.GetComponent<UISprite>().color = Color.grey;

            }
            else
            {

                upgradePrice.transform.parent.GetComponent<Collider>().enabled = true;

                if (wallNumber < 5)
                {

                    upgradePrice.color = lightGold;

                    upgradeLabel.color = darkGold;

                }
                else
                {

                    upgradePrice.color = lightGreen;

                    upgradeLabel.color = darkGreen;

                }

                upgradePrice.transform.parent.GetComponent<UISprite>().color = Color.white;

            }

        }

    }

}
