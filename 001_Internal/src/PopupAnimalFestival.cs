/*
 * Lists the festival gacha animals, with a countdown to the festival's end taken from
 * FestivalManager.SecondsRemaining.
 */
using System;
using UnityEngine;

public class PopupAnimalFestival : PopupScrollable
{
	#region WidgetCountdown
	[SerializeField]
	private	UILabel	m_label_timer;
	#endregion


	#region Methods
	public override void	refresh()
	{
		base.refresh();


		double	seconds_remaining	= FestivalManager.SecondsRemaining;


		// The timer is colored when less than two TimeHelper.SECONDS_IN_DAY remain.
		UIHelper.set_timer_color(m_label_timer, (seconds_remaining < TimeHelper.SECONDS_IN_DAY * 2.0));
		start_timer(m_label_timer, seconds_remaining);
	}

	protected override void		on_show_start()
	{
		base.on_show_start();


		// The scrollable base is refreshed before the timer is started.
		refresh_scrollable_base(false);
		refresh();
	}

	protected override	ISortable[]	get_data()
	{
		AnimalDefinition[]	array	= AnimalManager.get_definitions(x => (x.IsFestival && x.IsGacha));

		// Weights are cached here because the filter below reads x.Weight.
		WeightedObjectHelper.cache_weights(array);


		// limit to definitions with weight
		array	= CollectionHelper.find_all(array, x => (x.Weight > 0));


		// Sorted by EditorDisplayName so the list order does not depend on lookup order.
		Array.Sort(array, (x, y) => x.EditorDisplayName.CompareTo(y.EditorDisplayName));


		return	array;
	}
	protected override double	get_timer_seconds(UILabel label)
	{
		return	FestivalManager.SecondsRemaining;
	}
	#endregion
}
