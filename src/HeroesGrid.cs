/*
 * Orders grid children ascending by their order value, read from HeroItem when the first compared
 * child has one, otherwise from HeroSlide.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroesGrid : UIGrid
{
	override protected void Sort (List<Transform> list)
	{
		list.Sort(SortByOrder);
	}
	
	public int SortByOrder (Transform a, Transform b)
	{
		if (a.GetComponent<HeroItem>() != null)
		{
			return a.GetComponent<HeroItem>().order.CompareTo(b.GetComponent<HeroItem>().order);
		}
		else
		{
			return a.GetComponent<HeroSlide>().order.CompareTo(b.GetComponent<HeroSlide>().order);
		}
	}
}
