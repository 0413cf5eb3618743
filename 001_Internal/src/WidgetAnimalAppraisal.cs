/*
 * Displays an animal's appraisal score, a fraction where 1 or more counts as perfect, as a rating
 * adjective, a percentage, a rotated arrow dial and a sprite fill, and passes the animal on to an
 * embedded info widget. Static show and dismiss events, raised from the base widget's show and
 * dismiss hooks, let outside code react to any instance opening or closing.
 */
using UnityEngine;
using System;

public class WidgetAnimalAppraisal : WidgetBase
{
	[SerializeField]	private GameObject m_display_appraisal_arrows;
	[SerializeField]	private UILabel m_label_appraisal_adjective;
	[SerializeField]	private UILabel m_label_appraisal_value;
	[SerializeField]	private UILabel m_label_appraisal_description;
	[SerializeField]	private UI2DSprite m_sprite_appraisal_fill;
	[SerializeField]	private WidgetAnimalInfo m_widget_animal_info;
	
	public static event Action<WidgetAnimalAppraisal> on_widget_animal_appraisal_dismiss_event;
	public static event Action<WidgetAnimalAppraisal> on_widget_animal_appraisal_show_event;

	public void on_dismiss_click()
	{
		dismiss();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		
		// A static event with no subscribers is null, so invoking it unchecked would throw.
		if (on_widget_animal_appraisal_dismiss_event != null)
		{
			on_widget_animal_appraisal_dismiss_event(this);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (on_widget_animal_appraisal_show_event != null)
		{
			on_widget_animal_appraisal_show_event(this);
		}
	}

	public void populate(Animal animal)
	{
		if (animal == null)
		{
			return;
		}
		float appraisal = animal.get_appraisal();
		string appraisal_loc = string.Empty;
		// Bands are tested from the bottom, so a value takes the first band whose upper bound it
		// is below; for example 0.6 fails 0.1, 0.25 and 0.5 but passes 0.75, giving LABEL_STRONG,
		// and anything at or above 1 is LABEL_PERFECT.
		if (appraisal < 0.1f) { appraisal_loc = "LABEL_WEAK"; }
		else if (appraisal < 0.25f) { appraisal_loc = "LABEL_POOR"; }
		else if (appraisal < 0.5f) { appraisal_loc = "LABEL_AVERAGE"; }
		else if (appraisal < 0.75f) { appraisal_loc = "LABEL_STRONG"; }
		else if (appraisal < 1f) { appraisal_loc = "LABEL_EXCELLENT"; }
		else { appraisal_loc = "LABEL_PERFECT"; }
		// Rotate adds to the current rotation, so resetting first keeps repeated populate calls
		// from accumulating; 0.6 ends at 216 degrees about z.
		m_display_appraisal_arrows.transform.localRotation = Quaternion.identity;
		m_display_appraisal_arrows.transform.Rotate(0, 0, appraisal * 360);
		UIHelper.set_loc(m_label_appraisal_adjective, appraisal_loc);
		UIHelper.set_loc(m_label_appraisal_description, "PHRASE_ANIMAL_APPRAISAL", StringCache.DISPLAY_NAMES_ANIMAL_TYPE[animal.AnimalType]);
		UIHelper.set_percent(m_label_appraisal_value, (double)appraisal);
		m_sprite_appraisal_fill.fillAmount = appraisal;
		m_widget_animal_info.populate(animal);
	}
}
