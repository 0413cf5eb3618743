/*
 * Confirmation popup for donating an egg. The egg is taken from the show arguments and its name
 * becomes the title. Confirming calls donate, which hands the egg to EggManager and dismisses. On
 * show the popup closes itself when the egg is null, already in a habitat or a hybrid.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupEggDonate : PopupConfirmation
{
	public Egg Egg { get; private set; }

	public override UISource ConfirmSource
	{
		get { return UISource.PopupAnimalDonateButtonConfirm; }
	}

	/// <summary>
	/// At least one argument is required. The egg is located within the arguments by ZooHelper.get.
	/// </summary>
	public override void show(params object[] args)
	{
		if (args.Length > 0)
			invoke_show(ZooHelper.get<Egg>(args), args);
		else
			invalid_args(args);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Closes the perk currency widget in the top HUD whenever this popup closes.
		HUD.Top.dismiss_widget(CurrencyType.Perk);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Guards against data that cannot be donated, by dismissing with a bad-data source before
		// anything else happens.
		if (Egg == null || Egg.IsInHabitat || Egg.IsHybrid)
		{
			dismiss(UISource.PopupEggDonateBadData);
			return;
		}
	}

	private void donate()
	{
		disable_input(this);
		EggManager.donate_egg(Egg);
		// Cleared so the donated egg is not referenced again.
		Egg = null;
		dismiss(ConfirmSource);
	}

	private void invoke_show(Egg egg, params object[] args)
	{
		Egg = egg;
		// Action
		Action on_continue = donate;
		// Description
		string description = Localization.Get("DESCRIPTION_EGG_DONATE");
		// Title
		string title = Egg != null ? Egg.DisplayName : string.Empty;

		// Passes the donate action as the confirm callback to PopupConfirmation.
		base.show(title, description, on_continue, args);
	}
}
