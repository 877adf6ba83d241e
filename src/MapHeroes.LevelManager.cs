/*
 * Waits for DataManager to finish loading, then fills every HeroButton-tagged object's component
 * from the misc-data dictionary and animates the filled count in. A hero name under SelectTrain,
 * or else SelectPara, is looked up in Body.psDict, and its MiscType picks which button gets the
 * Hero entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MapHeroes {
public class LevelManager : MonoBehaviour
{
	System.Collections.IEnumerator Start ()
	{
		while (DataManager.Shared.inProgress)
			yield return null;

		while (!Data.mIsLoaded && DataManager.Shared.mData == null)
			yield return null;

		var hash = LowerCheck.Sha1 + LowerCheck.Md5 + LowerCheck.Score;

		var miscData =  DataManager.Shared.mData [LowerCheck.MiscData];

		int index = 0;
		// SelectTrain is checked first, so it wins when both are set; with neither set, index
		// stays 0.
		if (DataManager.Shared.mData [LowerCheck.SelectTrain] != null)
		{
			var heroName = DataManager.Shared.mData [LowerCheck.SelectTrain] as string;
			var heroData = Body.psDict [heroName];
			index = (int)heroData["MiscType"];
		}
		else if (DataManager.Shared.mData [LowerCheck.SelectPara] != null)
		{
			var heroName = DataManager.Shared.mData [LowerCheck.SelectPara] as string;
			var heroData = Body.psDict [heroName];
			index = (int)heroData["MiscType"];
		}

		HeroButton[] buttons = new HeroButton[2];
		int numbuttons = 0;
		{
			var holders = GameObject.FindGameObjectsWithTag("HeroButton");
			var found = new List<HeroButton>();
			for (int i = 0; i < holders.Length; i++)
			{
				found.Add(holders[i].GetComponent<HeroButton>());
			}
			buttons = found.ToArray();

		}
		
		int ignore = 1;

		// This loop clears every button's data and fills those with an entry; they are counted
		// after it.
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].mData = null;
			
			// If miscData is not a Dictionary<object, object>, every mData stays null, so nothing
			// is counted, flipped or reset.
			if (miscData is Dictionary<object, object>)
			{
				var entries = (Dictionary<object, object>)miscData;
				
				// With ignore at 1, MiscType 2 puts the Hero entry on button 3, and that button's
				// own numeric key is skipped.
				if (i == index + ignore)
				{
					yield return StartCoroutine(buttons[i].SetData(entries[LowerCheck.Hero]));
				}
				else
				{
					if (!entries.ContainsKey(i))
					   continue;
					
					yield return StartCoroutine(buttons[i].SetData(entries[i]));
				}
			}
		}

		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].mData == null)
			{
				continue;
			}

			numbuttons++;
		}

		// Buttons are taken by position in the tag-search order, one per frame; button 0 is
		// flipped but not activated here.
		for (int i = 0; i < numbuttons; i++)
		{
			buttons[i].Flip();

			if (i != 0)
			buttons[i].gameObject.SetActive(true);

			yield return null;
		}
		
		// Reset starts only after the flip loop has finished.
		for (int i = 0; i < numbuttons; i++)
		{
			buttons[i].Reset();
			yield return null;
		}
	}
}
}
