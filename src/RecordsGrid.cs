/*
 * Orders rows by score, highest first, then numbers places from 1 in that order, so equal scores
 * still get separate consecutive places.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecordsGrid : UIGrid
{
	override protected void Sort (List<Transform> list)
	{
		list.Sort(SortByScore);
		for (int i = 0; i < list.Count; i++)
			list[i].GetComponent<PlayerItem>().place = i + 1;
	}

	public int SortByScore (Transform a, Transform b)
	{
		return b.GetComponent<PlayerItem>().score.CompareTo(a.GetComponent<PlayerItem>().score);
	}

}
