using UnityEngine;
using System.Collections.Generic;

public class RecordsGrid : UIGrid
{
	override protected void Sort (List<Transform> list)
	{
		list.Sort(SortByScore);
	}

	public int SortByScore (Transform a, Transform b)
	{
		// Compares b to a, so the highest score comes first.
		return b.GetComponent<PlayerItem>().score.CompareTo(a.GetComponent<PlayerItem>().score);
	}

}
