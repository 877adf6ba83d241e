/*
 * Lets a hero slide be dragged within its grid: horizontal sorting applies during the drag, then
 * each slide's order is rewritten from its new grid position and saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnDragDropHero : UIDragDropItem
{
	protected override void OnDragDropStart ()
	{
		UIGrid _grid = GetComponentInParent<UIGrid>();
		_grid.sorting = UIGrid.Sorting.Horizontal;
		
		base.OnDragDropStart ();
	}
	
	protected override void OnDragDropEnd ()
	{
		UIGrid _grid = GetComponentInParent<UIGrid>();
		HeroSlide _slide = GetComponent<HeroSlide> ();

		List<HeroSlide> _slides = _slide.sliderPage.heroeSlides;
		
		foreach (var _slideItem in _slides)
		{
			// The grid index is zero-based, so the slide in the first position gets order 1.
			_slideItem.order = _grid.GetIndex(_slideItem.transform) + 1;
		}
		
		_grid.sorting = UIGrid.Sorting.Custom;
		
		_slide.sliderPage.SaveHeroesSortingOrder();
		
		base.OnDragDropEnd();
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		base.OnDragDropRelease(surface);
	}
}
