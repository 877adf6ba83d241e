/*
 * Fills a power's info panel once, on its first Update, with stats for ranks 1 to 5 taken from the
 * assigned power strike. It also sets a bar's fill to match the current rank. Which stat rows are
 * written depends on the power's name.
 */
using UnityEngine;

public class PowerInfoPopup : MonoBehaviour
{
	public PowerStrike.Name _name;

	public UISprite infoBar;

	public UILabel param1_1;
	public UILabel param1_2;
	public UILabel param1_3;
	public UILabel param1_4;
	public UILabel param1_5;
	public UILabel param2_1;
	public UILabel param2_2;
	public UILabel param2_3;
	public UILabel param2_4;
	public UILabel param2_5;

	public PowerStrikeCollection.PowerStrikeContainer powerStrike;
	public int _rank;

	public bool startInit = true;

	/// <summary>
	/// Maps a rank to the bar's fill fraction.
	/// </summary>
	private static class RankFill
	{
		private static float rank0;
		private static float rank1;
		private static float rank2;
		private static float rank3;
		private static float rank4;
		private static float rank5;

		/// <summary>
		/// rank0 is never assigned, so it keeps the C# default of 0f.
		/// </summary>
		static RankFill()
		{
			rank1 = 0.173f;
			rank2 = 0.393f;
			rank3 = 0.606f;
			rank4 = 0.826f;
			rank5 = 1f;
		}

		public static float GetValueByRank(int rank)
		{
			float value;

			// For example, a rank of 3 gives 0.606. Any rank other than 0 to 4, including a
			// negative one, falls through to 1f.
			if(rank == 0)
				value = rank0;
			else if(rank == 1)
				value = rank1;
			else if(rank == 2)
				value = rank2;
			else if(rank == 3)
				value = rank3;
			else if(rank == 4)
				value = rank4;
			else
				value = rank5;

			return value;
		}
	}

	void Start()
	{
	}

	void Update()
	{
		// startInit is cleared below, so the labels are filled only once; setting it back to true
		// refills them on the next frame.
		if(startInit)
		{
			switch (_name) {
			case PowerStrike.Name.MEDKIT:
				param1_1.text = powerStrike.GetRankById (1).HealthRestore.ToString ();
				param1_2.text = powerStrike.GetRankById (2).HealthRestore.ToString ();
				param1_3.text = powerStrike.GetRankById (3).HealthRestore.ToString ();
				param1_4.text = powerStrike.GetRankById (4).HealthRestore.ToString ();
				param1_5.text = powerStrike.GetRankById (5).HealthRestore.ToString ();

				param2_1.text = GetInvulnerableText (1);
				param2_2.text = GetInvulnerableText (2);
				param2_3.text = GetInvulnerableText (3);
				param2_4.text = GetInvulnerableText (4);
				param2_5.text = GetInvulnerableText (5);

				infoBar.fillAmount = RankFill.GetValueByRank (_rank);
				break;
			case PowerStrike.Name.ICETHROWER:
				SetDamageTexts ();

				param2_1.text = powerStrike.GetRankById (1).Moves.ToString ();
				param2_2.text = powerStrike.GetRankById (2).Moves.ToString ();
				param2_3.text = powerStrike.GetRankById (3).Moves.ToString ();
				param2_4.text = powerStrike.GetRankById (4).Moves.ToString ();
				param2_5.text = powerStrike.GetRankById (5).Moves.ToString ();

				infoBar.fillAmount = RankFill.GetValueByRank (_rank);
				break;
			// These three names fill only the damage row, and the param2 labels keep their
			// previous text.
			case PowerStrike.Name.MINIGUN:
			case PowerStrike.Name.FLAMETHROWER:
			case PowerStrike.Name.LAUNCHER:
				SetDamageTexts ();

				infoBar.fillAmount = RankFill.GetValueByRank (_rank);
				break;
			}

			// startInit is cleared even when no case matches, so a popup for any other name keeps
			// its labels unchanged.
			startInit = false;
		}
	}

	/// <summary>
	/// Writes the Damage of ranks 1 to 5 into the first row. ICETHROWER and the three weapon cases
	/// use it.
	/// </summary>
	void SetDamageTexts()
	{
		param1_1.text = powerStrike.GetRankById (1).Damage.ToString ();
		param1_2.text = powerStrike.GetRankById (2).Damage.ToString ();
		param1_3.text = powerStrike.GetRankById (3).Damage.ToString ();
		param1_4.text = powerStrike.GetRankById (4).Damage.ToString ();
		param1_5.text = powerStrike.GetRankById (5).Damage.ToString ();
	}

	string GetInvulnerableText(int rank)
	{
		return powerStrike.GetRankById (rank).Invulnarable == "" ? "" : "";
	}
}
