/*
 * Tells the player an animal can be bought, links to the shop and records whether the player
 * declined.
 */
using UnityEngine;

public class PopupAnimalProductAvailable : PopupBase
{
	#region Properties
	public AnimalDefinition	Definition	{ get; private set; }

	public bool				IsDeclined	{ get; private set; }

	public bool				IsFancy		{ get; private set; }
	#endregion


	#region Methods
	public override void	show(params object[] args)
	{
		// Needs more than one argument; otherwise the popup is not shown.
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get<AnimalDefinition>(args), ZooHelper.get_bool(args, 0, false), args);
		}
	}
	#endregion


	#region UI
	[SerializeField]
	private	WidgetAnimalInfo	m_widget_animal;

	public override	void	on_dismiss_click()
	{
		// Set before the base dismiss, so it already reads true while the popup closes.
		IsDeclined	= true;

		base.on_dismiss_click();
	}

	public	void	on_shop_click()
	{
		dismiss(UISource.PopupAnimalProductAvailableButton);

		// The shop opens on ProductType.Animal_00 after this popup is dismissed.
		ScreenManager.show<ScreenShop>(ProductType.Animal_00, UISource.PopupAnimalProductAvailableButton);
	}

	protected override	void	on_show_start()
	{
		base.on_show_start();


		if (Definition == null)
		{
			dismiss(UISource.PopupAnimalProductAvailable);

			return;
		}

		m_widget_animal.populate(Definition, false);
	}
	#endregion


	#region Callbacks
	private	void	invoke_show(AnimalDefinition definition, bool is_fancy, params object[] args)
	{
		IsDeclined	= false;

		Definition	= definition;
		// The && short-circuits, so definition is read only when the flag is set; IsFancy needs
		// both the flag and a fancy-defined animal.
		IsFancy		= (is_fancy && definition.IsFancyDefined);

		base.show(args);
	}
	#endregion
}
