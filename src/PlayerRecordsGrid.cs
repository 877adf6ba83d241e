/*
 * Orders record rows ascending by their place value, so place 1 comes first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerRecordsGrid : UIGrid
{
	override protected void Sort (List<Transform> list)
	{
		list.Sort(SortByPlace);
	}
	
	public int SortByPlace (Transform a, Transform b)
	{
		return a.GetComponent<PlayerRecord>().place.CompareTo(b.GetComponent<PlayerRecord>().place);
	}
}
