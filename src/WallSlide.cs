/*
 * Drives one wall entry in a shop panel. Update redraws the sprite, rank, hit points, damage,
 * owned count and price only on a frame when startInit is true, then clears it. Rank and count are
 * read from encrypted prefs into fields that OnBuyWallClick reuses, so buying works only after at
 * least one refresh. A purchase deducts gold or cash, stores the new count and sets startInit so
 * the next frame redraws.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallSlide : MonoBehaviour
{
	public UISprite wallPic;
	public UILabel wallRankLabel;
	public UILabel damageLabel;
	public UILabel hpLabel;
	public UILabel wallCount;
	public UILabel wallGoldPrice;
	public UILabel wallCashPrice;
	public UILabel availableAtMission;
	public UILabel notAvailableAtMission;
	public GameObject soldGo;
	/// <summary>
	/// Cached from "current_wall"; zero means no wall is unlocked, which also blocks buying.
	/// </summary>
	private int rank;
	/// <summary>
	/// Copies already owned, cached from "WALL_COUNT"; it selects the price tier.
	/// </summary>
	private int count;
	/// <summary>
	/// One-shot redraw flag, set in the inspector or by a purchase and cleared at the end of
	/// Update.
	/// </summary>
	public bool startInit;
	
	void Start ()
	{
	}
	
	void Update ()
	{
		Dictionary<string,float> wallDic;
		
		if (!startInit)
			return;
		
		rank = EncryptedPlayerPrefs.GetInt("current_wall", 0);
		count = EncryptedPlayerPrefs.GetInt("WALL_COUNT", 0);
		
		if (rank > 0)
		{
			wallPic.spriteName = "btn_wall_"+rank;
			wallDic = Wall.GetWallParameters(rank);
			
			// Buying is offered only in story and survival modes; other modes show the
			// not-available notice instead.
			if (LevelManager.Instance.missionPlayMode == MainGameSystem.PlayMode.STORY || LevelManager.Instance.missionPlayMode == MainGameSystem.PlayMode.SURVIVAL)
			{
				wallGoldPrice.transform.parent.gameObject.SetActive(true);
				availableAtMission.transform.parent.gameObject.SetActive(false);
				notAvailableAtMission.transform.parent.gameObject.SetActive(false);
				wallRankLabel.text = rank.ToString();
				
				// Price ladder by owned count: 0 pays PRICE gold, 1 pays PRICE times 1.5 truncated
				// (PRICE 75 gives 112), 2 pays cash, 3 or more is sold out.
				if (count >= 3)
				{
					soldGo.SetActive(true);
					wallGoldPrice.transform.parent.gameObject.SetActive(false);
					wallCashPrice.transform.parent.gameObject.SetActive(false);
				}
				else
				{
					soldGo.SetActive(false);
					
					if (count >= 2)
					{
						wallGoldPrice.transform.parent.gameObject.SetActive(false);
						wallCashPrice.transform.parent.gameObject.SetActive(true);
						wallCashPrice.text = "$0.99";
					}
					else
					{
						wallGoldPrice.transform.parent.gameObject.SetActive(true);
						wallCashPrice.transform.parent.gameObject.SetActive(false);
						wallGoldPrice.text = (count == 0) ? wallDic["PRICE"].ToString() : ((int)(wallDic["PRICE"] * 1.5f)).ToString();
					}
				}
			}
			else
			{
				notAvailableAtMission.transform.parent.gameObject.SetActive(true);
				availableAtMission.transform.parent.gameObject.SetActive(false);
				wallGoldPrice.transform.parent.gameObject.SetActive(false);
				wallCashPrice.transform.parent.gameObject.SetActive(false);
				soldGo.SetActive(false);
			}
		}
		else
		{
			// With no wall unlocked, rank 1's stats and the mission that unlocks it are shown as a
			// preview.
			wallPic.spriteName = "btn_default_wall";
			wallDic = Wall.GetWallParameters(1);
			
			availableAtMission.transform.parent.gameObject.SetActive(true);
			availableAtMission.text = string.Format(Localization.Get("{0} th \n  Mission"), wallDic["MISSION_NO"]);
			wallGoldPrice.transform.parent.gameObject.SetActive(false);
			wallCashPrice.transform.parent.gameObject.SetActive(false);
			notAvailableAtMission.transform.parent.gameObject.SetActive(false);
			soldGo.SetActive(false);
			wallRankLabel.text = "1";
		}
		
		wallCount.text = count + " / 3";
		
		hpLabel.text = wallDic["HITPOINT"].ToString();
		
		// Walls whose DAMAGE is zero or less hide the damage row.
		if (wallDic["DAMAGE"] > 0)
		{
			damageLabel.transform.parent.gameObject.SetActive(true);
			damageLabel.text = wallDic["DAMAGE"].ToString();
		}
		else
		{
			damageLabel.transform.parent.gameObject.SetActive(false);
		}
		
		startInit = false;
	}
	
	public void OnBuyWallClick()
	{
		int cash, gold;
		Dictionary<string,float> wallDic;
		
		LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.buttonClick);
		
		// Rank zero ends the click after the sound, without any charge.
		if (rank == 0)
		{
			return;
		}
		
		if (count == 3)
		{
			return;
		}
		
		cash = EncryptedPlayerPrefs.GetInt("cash", 0);
		gold = EncryptedPlayerPrefs.GetInt("gold", 0);
		
		wallDic = Wall.GetWallParameters(rank);
		
		// The third copy costs 5 cash. The message popup opens the cash shop instead of
		// the gold shop.
		if (count >= 2)
		{
			if (cash < 5)
			{
				LevelManager.Instance.popupContainer.messagePopup.message.text = Localization.Get("Not enough Gold!");
				LevelManager.Instance.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;
				LevelManager.Instance.popupContainer.messagePopup.show = true;
				return;
			}
			
			cash -= 5;
			
			EncryptedPlayerPrefs.SetInt("cash", cash);
			
			LevelManager.Instance.mapUiElms._cashLabel.setNumberTo(cash, 10);
		}
		else
		{
			// Same tiering and truncation as the gold label in Update, so the amount charged
			// matches the amount shown.
			float price = (count == 0) ? wallDic["PRICE"] : wallDic["PRICE"] * 1.5f;
			
			if ((int)price > gold)
			{
				LevelManager.Instance.popupContainer.messagePopup.message.text = Localization.Get("Not enough Gold!");
				LevelManager.Instance.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;
				LevelManager.Instance.popupContainer.messagePopup.show = true;
				return;
			}
			
			gold -= (int)price;
			
			EncryptedPlayerPrefs.SetInt("gold", gold);
			
			LevelManager.Instance.mapUiElms._goldLabel.setNumberTo(gold, 10);
		}
		
		// Only the stored count is incremented here; the cached field catches up when Update
		// rereads it on the redraw frame.
		EncryptedPlayerPrefs.SetInt("WALL_COUNT", count + 1);
		
		startInit = true;
	}
}
