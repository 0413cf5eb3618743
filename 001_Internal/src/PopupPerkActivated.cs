/*
 * Announces an unlocked perk. It shows the perk's category icon, an "unlocked" line and a hint
 * about new upgrades, then plays checkmark tweens, particles and a delayed sound. The definition
 * arrives as a show argument and is kept for on_show_start.
 */
using UnityEngine;

public class PopupPerkActivated : PopupBase
{
	[SerializeField]
	private WidgetIcon2D m_icon_perk;

	[SerializeField]
	private UILabel m_label_description;

	[SerializeField]
	private UILabel m_label_new_perks_available;

	[SerializeField]
	private float m_delay_sound_checkmark;

	[SerializeField]
	private ParticleSystem[] m_fx_checkmark;

	[SerializeField]
	private UITweener[] m_tweens_checkmark;

	private PerkDefinition m_definition;

	protected override UISource UISourceDismiss => UISource.PopupPerkActivatedButtonDismiss;

	/// <summary>
	/// More than one argument is needed. With fewer, nothing is shown.
	/// </summary>
	public override void show(params object[] args)
	{
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get<PerkDefinition>(args), args);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Without a definition there is nothing to display, so the popup closes.
		if (m_definition == null)
		{
			dismiss(UISource.NullReference);
			return;
		}
		m_icon_perk.set_sprite(SpriteHelper.get_sprite_name(m_definition.PerkCategory));
		UIHelper.set_value(m_label_description, Localization.Format("PHRASE_X_UNLOCKED", m_definition.Description));
		string value;
		// The branch count picks the text: 0 gives an empty label, 1 the singular phrase, 2 or
		// more the plural one.
		switch (m_definition.Branches.Length)
		{
		case 0:
			value = string.Empty;
			break;
		case 1:
			value = Localization.Get("PHRASE_NEW_UPGRADES_AVAILABLE_SINGULAR");
			break;
		default:
			value = Localization.Get("PHRASE_NEW_UPGRADES_AVAILABLE_PLURAL");
			break;
		}
		UIHelper.set_value(m_label_new_perks_available, value);
		UIHelper.play(m_tweens_checkmark, forward: true);
		UIHelper.play(m_fx_checkmark);
		// The sound waits m_delay_sound_checkmark seconds, set in the inspector.
		SoundManager.play_sound(SoundType.EventAnimalGachaCollect, m_delay_sound_checkmark);
	}

	private void invoke_show(PerkDefinition definition, params object[] args)
	{
		m_definition = definition;
		base.show(args);
	}
}
