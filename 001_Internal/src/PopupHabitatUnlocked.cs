/*
 * Announces a newly unlocked habitat with its name, its icon and a visual effect spawned at the
 * effect anchor. The habitat type comes from the show args. The popup dismisses at show start when
 * the definition is missing or invalid, or when the habitat is in transition. Confirming can lead
 * on to PopupHabitatPopulate for the same habitat.
 */
using UnityEngine;

public class PopupHabitatUnlocked : PopupBase
{
	protected override UISource UISourceDismiss { get { return UISource.PopupHabitatUnlockedButtonDismiss; } }

	[SerializeField] private UILabel m_label_name;
	[SerializeField] private WidgetIcon2D m_widget_icon;
	[SerializeField] private Transform m_fx_anchor;

	private HabitatType m_habitat_type = HabitatType.Invalid;

	public void on_confirm_click()
	{
		dismiss(UISource.PopupHabitatUnlockedButtonConfirm);

		// Can open the habitat management screen IFF there are animals out of all habitats, and 
		// nothing in the basket (just to be sure)
		if (AnimalManager.NumAnimalsOutOfHabitat > 0 && HUD.Bottom.BasketAnimal == null)
		{
			PopupManager.show<PopupHabitatPopulate>(m_habitat_type, UISource.PopupHabitatUnlockedButtonConfirm);
		}
	}

	public override void show(params object[] args)
	{
		// Fewer than two args shows nothing.
		if (args.Length > 1)
		{
			invoke_show(args.get_enum(HabitatType.Invalid), args);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		HabitatDefinition habitat_definition = HabitatManager.get_definition(m_habitat_type);
		if (habitat_definition == null || habitat_definition.HabitatType == HabitatType.Invalid || HabitatManager.is_transition(habitat_definition.HabitatType))
		{
			dismiss(UISource.NullReference);
			return;
		}

		UIHelper.set_value(m_label_name, StringCache.DISPLAY_NAMES_HABITAT_TYPE[m_habitat_type]);
		m_widget_icon.set_sprite(habitat_definition.SpriteName, null);

		VisualEffectType visual_effect_type = EnumHelper.get_visual_effect_type(m_habitat_type);
		VisualEffectsManager.spawn(visual_effect_type, m_fx_anchor, 0f);
	}

	private void invoke_show(HabitatType habitat_type, params object[] args)
	{
		m_habitat_type = habitat_type;

		base.show(args);
	}
}
