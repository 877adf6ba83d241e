/*
 * Draws one achievement row from saved data. When `initAchievement` is set, `Update` reads the
 * stored progress and the claimed flag from `EncryptedPlayerPrefs`, looks up the goal and reward
 * arrays for `name`, then sets the labels, star sprites, backgrounds and a bobbing indicator
 * according to `type`. Setting `hasReward` also changes a reward counter on the shared
 * achievements popup. The first row that reports a reward while the popup's `opened` flag is false
 * sets that flag and passes itself to `MoveToAchievement`.
 */
using System;
using UnityEngine;

public class Achievement : MonoBehaviour {
	/// <summary>
	/// Used as the key into `GPGSIds.goals` and `GPGSIds.rewards`, as the prefs key, with "_REWARD"
	/// appended as the claimed-flag key, and, lowercased, as the prefix of the localization keys.
	/// </summary>
	public GPGSIds.Achievement	name;

	public GPGSIds.AchievementType	type;

	/// <summary>
	/// Set by `Update` from `rewards` for the tier that is on offer. In the SIMPLE and INCREMENT
	/// cases it is only set while the reward is unclaimed.
	/// </summary>
	public int				currentReward;

	/// <summary>
	/// Indices 0 to 2 mark the tiers of the MULTI types, and index 3 marks completion of the
	/// single-goal types, so at least four sprites are needed.
	/// </summary>
	public UISprite[]		stars;

	public UILabel			title;
	public UILabel			description;
	public UILabel			goal;
	public UILabel			reward;

	public UISprite			rewardBg;
	public UISprite			normalBg;
	public UISprite			rewardAvailable;
	public UISprite			cashIcon;
	public UISprite			checkIcon;

	private bool			_hasReward;
	/// <summary>
	/// Works as a one-shot request: `Update` does nothing while it is false and clears it after one
	/// refresh.
	/// </summary>
	public bool				initAchievement;
	public bool				hasReward
	{
		get { return _hasReward;}
		// The popup counter moves on every assignment, not only when the value changes, so
		// assigning true twice adds two.
		set
		{
			if (value)
				LevelManager.Instance.popupContainer.achievementsPopup.rewards++;
			else
				LevelManager.Instance.popupContainer.achievementsPopup.rewards--;
			_hasReward = value;
		}
	}

	// Initialization
	//////////////////////////////////////////////////
	void					Start()
	{
	}

	// Update
	//////////////////////////////////////////////////
	void					Update()
	{
		int	progress;
		int[]	goals;
		int[]	rewards;
		string display;
		bool	received;

		if (!initAchievement)
			return;

		// Saved progress is keyed by the enum name; "<name>_REWARD" holds 1 once the current
		// reward has been claimed.
		progress = EncryptedPlayerPrefs.GetInt(name.ToString());
		goals = GPGSIds.goals[name];
		rewards = GPGSIds.rewards[name];
		received = EncryptedPlayerPrefs.GetInt(name + "_REWARD") == 1;
		// Stops any running tween and puts the indicator back at y 85 before a branch starts a new
		// ping-pong. Without this, each refresh would stack another tween on the same object.
		LeanTween.cancel(rewardAvailable.gameObject);
		rewardAvailable.transform.localPosition = new Vector3(470, 85, 0);

		switch (type)
		{
			case GPGSIds.AchievementType.SIMPLE:
			{
				if (progress < goals[0])
				{
					// The reward number is turned into a string and used as the format itself, so
					// it is shown as it is.
					reward.text = string.Format(rewards[0] + "");
				}
				else
				{
					stars[3].spriteName = "GoldenStarIcon";
					if (!received)
					{
						// Enabling the parent's collider makes the reward area respond to input
						// while the reward is unclaimed.
						reward.transform.parent.GetComponent<BoxCollider>().enabled = true;
						rewardBg.gameObject.SetActive(true);
						normalBg.gameObject.SetActive(false);
						rewardAvailable.gameObject.SetActive(true);
						currentReward = rewards[0];
						hasReward = true;
						// Bobs the indicator between its reset height of 85 and 76 every half
						// second, without end, until it is cancelled.
						LeanTween.moveLocalY(rewardAvailable.gameObject, 76, .5f).setLoopPingPong();
					}
					else
					{
						// Claimed: the cash icon and amount are hidden, and the check icon is
						// shown in their place.
						LeanTween.cancel(rewardAvailable.gameObject);
						reward.transform.parent.localScale = new Vector3(1, 1, 1);
						reward.transform.parent.GetComponent<BoxCollider>().enabled = false;
						rewardBg.gameObject.SetActive(false);
						normalBg.gameObject.SetActive(false);
						rewardAvailable.gameObject.SetActive(false);
						cashIcon.gameObject.SetActive(false);
						reward.gameObject.SetActive(false);
						checkIcon.gameObject.SetActive(true);
					}
				}
			}
			break;

			case GPGSIds.AchievementType.INCREMENT:
			{
				// This achievement shows only the raw progress count, without "/goal".
				if (name == GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE)
					goal.text = string.Format("{0}", progress);
				else
					goal.text = progress + "/" + goals[0];

				if (progress < goals[0])
				{
					reward.text = string.Format(rewards[0] + "");
				}
				else
				{
					stars[3].spriteName = "GoldenStarIcon";
					if (!received)
					{
						reward.transform.parent.GetComponent<BoxCollider>().enabled = true;
						rewardBg.gameObject.SetActive(true);
						rewardAvailable.gameObject.SetActive(true);
						currentReward = rewards[0];
						hasReward = true;
						LeanTween.moveLocalY(rewardAvailable.gameObject, 76f, .5f).setLoopPingPong();
					}
					else
					{
						LeanTween.cancel(rewardAvailable.gameObject);
						reward.transform.parent.localScale = new Vector3(1, 1, 1);
						reward.transform.parent.GetComponent<BoxCollider>().enabled = false;
						rewardBg.gameObject.SetActive(false);
						rewardAvailable.gameObject.SetActive(false);
						cashIcon.gameObject.SetActive(false);
						reward.gameObject.SetActive(false);
						checkIcon.gameObject.SetActive(true);
					}
				}
			}
			break;

			case GPGSIds.AchievementType.MULTI_SIMPLE:
			{
				// The MULTI types need at least three ascending goals and three rewards. The first
				// goal not yet reached picks the title placeholder ("?" before tier one, "!" after
				// it, empty after that) and the goal quoted in the description.
				if (progress < goals[0])
				{
					title.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_title"),
						"?");
					description.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_description"),
						goals[0]);
					reward.text = string.Format(rewards[0] + "");
				}
				else if (progress < goals[1])
				{
					title.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_title"),
						"!");
					description.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_description"),
						goals[1]);
					// A single claimed flag serves all tiers. With goals {10, 50, 100}, progress
					// 20 and the flag set, the tier-one reward has already been taken, so the
					// amount shown is `rewards[1]`.
					reward.text = !received ? string.Format(rewards[0] + "") : string.Format(rewards[1] + "");
					stars[0].spriteName = "GoldenStarIcon";
					currentReward = rewards[0];
				}
				else
				{
					title.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_title"),
						"");
					description.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_description"),
						goals[2]);
					// Because this branch also takes progress >= goals[2], the text and reward are set
					// for the second tier first and then replaced just below when the last tier is
					// reached.
					reward.text = !received ? string.Format(rewards[1] + "") : string.Format(rewards[2] + "");
					stars[0].spriteName = "GoldenStarIcon";
					stars[1].spriteName = "GoldenStarIcon";
					currentReward = rewards[1];
					if (progress >= goals[2])
					{
						stars[2].spriteName = "GoldenStarIcon";
						reward.text = string.Format(rewards[2] + "");
						currentReward = rewards[2];
						if (received)
						{
							cashIcon.gameObject.SetActive(false);
							reward.gameObject.SetActive(false);
							checkIcon.gameObject.SetActive(true);
						}
					}
				}

				// A reward can be claimed once any tier is reached and the flag is unset. The
				// amount comes from the `currentReward` set by the tier branch above.
				if (progress >= goals[0])
				{
					if (!received)
					{
						reward.transform.parent.GetComponent<BoxCollider>().enabled = true;
						rewardBg.gameObject.SetActive(true);
						rewardAvailable.gameObject.SetActive(true);
						hasReward = true;
						LeanTween.moveLocalY(rewardAvailable.gameObject, 76, .5f).setLoopPingPong();
					}
					else
					{
						// Only the claim controls are hidden here, because the check icon is shown
						// only after the last tier.
						LeanTween.cancel(rewardAvailable.gameObject);
						reward.transform.parent.localScale = new Vector3(1, 1, 1);
						reward.transform.parent.GetComponent<BoxCollider>().enabled = false;
						rewardBg.gameObject.SetActive(false);
						rewardAvailable.gameObject.SetActive(false);
					}
				}
			}
			break;

			case GPGSIds.AchievementType.MULTI_INCREMENT:
			{
				// With goals {10, 50, 100} and progress 60, the goal shows "60/100" and the first two
				// stars are gold.
				display = progress + "/";
				// Same tier logic as MULTI_SIMPLE, except that it also builds the "progress/next
				// goal" text.
				if (progress < goals[0])
				{
					display = display + goals[0];
					title.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_title"),
						"?");
					description.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_description"),
						goals[0]);
					reward.text = string.Format(rewards[0] + "");
				}
				else if (progress < goals[1])
				{
					display = display + goals[1];
					title.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_title"),
						"!");
					description.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_description"),
						goals[1]);
					reward.text = !received ? string.Format(rewards[0] + "") : string.Format(rewards[1] + "");
					stars[0].spriteName = "GoldenStarIcon";
					currentReward = rewards[0];
				}
				else
				{
					display = display + goals[2];
					title.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_title"),
						"");
					description.text = string.Format(
						Localization.Get(name.ToString().ToLower() + "_description"),
						goals[2]);
					reward.text = !received ? string.Format(rewards[1] + "") : string.Format(rewards[2] + "");
					stars[0].spriteName = "GoldenStarIcon";
					stars[1].spriteName = "GoldenStarIcon";
					currentReward = rewards[1];
					if (progress >= goals[2])
					{
						stars[2].spriteName = "GoldenStarIcon";
						reward.text = string.Format(rewards[2] + "");
						currentReward = rewards[2];
						if (received)
						{
							cashIcon.gameObject.SetActive(false);
							reward.gameObject.SetActive(false);
							checkIcon.gameObject.SetActive(true);
						}
					}
				}

				if (progress >= goals[0])
				{
					if (!received)
					{
						reward.transform.parent.GetComponent<BoxCollider>().enabled = true;
						rewardBg.gameObject.SetActive(true);
						rewardAvailable.gameObject.SetActive(true);
						hasReward = true;
						LeanTween.moveLocalY(rewardAvailable.gameObject, 76, .5f).setLoopPingPong();
					}
					else
					{
						LeanTween.cancel(rewardAvailable.gameObject);
						reward.transform.parent.localScale = new Vector3(1, 1, 1);
						reward.transform.parent.GetComponent<BoxCollider>().enabled = false;
						rewardBg.gameObject.SetActive(false);
						rewardAvailable.gameObject.SetActive(false);
					}
				}
				// Set after the branches, because each branch appends its own goal to `display`.
				goal.text = display;
			}
			break;
		}
		// Only the first row with an available reward, during a refresh when `opened` is false, is
		// passed to `MoveToAchievement`. The rows after it see `opened` as true.
		if (LevelManager.Instance.popupContainer.achievementsPopup.opened == false && hasReward) {
			LevelManager.Instance.popupContainer.achievementsPopup.opened = true;
			LevelManager.Instance.popupContainer.achievementsPopup.MoveToAchievement (this);
		}
		// Cleared so that the row is not rebuilt, and the counter not raised again, on the next
		// frame.
		initAchievement = false;
	}
}
