/*
 * Confirms donating one animal or a list of animals and plays the currency reward. show picks the
 * single-animal or list form from its arguments. Each invoke_show overload sets Animal or Animals,
 * clearing the other, and computes the donation delta; the string overload then chooses the
 * confirm action. Fancy or favorite animals get a second PopupConfirmation, whose confirm waits
 * 0.1 seconds through a coroutine before donate, while others donate straight away. donate hands
 * the animals to AnimalManager, shows Perk flyoffs and dismisses when they finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupAnimalDonate : PopupConfirmation
{
	#region Animals
	public Animal			Animal	{ get; private set; }
	public List<Animal>		Animals	{ get; private set; }
	#endregion


	#region CurrencyDelta
	private	CurrencyDelta	m_currency_delta = null;
	#endregion


	#region UI
	private	Coroutine	m_wait_to_donate	= null;

	public override UISource	ConfirmSource
	{
		get { return	UISource.PopupAnimalDonateButtonConfirm;	}
	}

	/// <summary>
	/// A single Animal takes precedence; for a list, one fancy member is enough.
	/// </summary>
	private	bool	IsFancy
	{
		get
		{
			if (Animal != null)
			{
				return	Animal.IsFancy;
			}

			if (Animals != null)
			{
				return	(Animals.Find(x => x.IsFancy) != null);
			}

			return	false;
		}
	}

	private	bool	IsFavorite
	{
		get
		{
			if (Animal != null)
			{
				return	Animal.IsFavorite;
			}

			if (Animals != null)
			{
				return	(Animals.Find(x => x.IsFavorite) != null);
			}

			return	false;
		}
	}

	public override void	on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();


		m_wait_to_donate	= null;
	}

	public override void	show(params object[] args)
	{
		// With no arguments, the popup is not shown at all.
		if (args.Length == 0)
		{
			return;
		}
		else
		{
			Animal	animal	= ZooHelper.get<Animal>(args);

			if (animal != null)
			{
				invoke_show(animal, args);
			}
			else
			{
				invoke_show(ZooHelper.get<List<Animal>>(args), args);
			}
		}
	}

	protected override	void	on_dismiss_start()
	{
		base.on_dismiss_start();


		// Pairs with the Perk flyoff prep in on_show_start.
		HUD.Top.dismiss_widget(CurrencyType.Perk);
	}

	protected override	void	on_show_start()
	{
		base.on_show_start();


		if (ZooHelper.is_any_in_habitat(Animals))
		{
			dismiss(UISource.PopupAnimalDonateNoAnimals);

			return;
		}


		FlyoffManager.prep_currency_flyoffs(this, CurrencyType.Perk);
	}
	#endregion


	#region Callbacks
	private	void	donate()
	{
		disable_input(this);


		AnimalManager.donate_animal(Animal);
		AnimalManager.donate_animals(Animals);


		// Uses m_currency_delta before it is cleared below, and the returned length sets when the
		// popup dismisses.
		float	seconds_to_dismiss	= FlyoffManager.show_currency_flyoffs(this, m_currency_delta);

		wait_to_dismiss(seconds_to_dismiss, ConfirmSource);


		Animal			= null;
		Animals			= null;
		m_currency_delta	= null;
	}
	private	void	donate_confirm()
	{
		System.Action	on_confirm	= new System.Action(this.on_confirm);
		// Favorite wins over fancy when both hold.
		string			str_message	= IsFavorite ? "DESCRIPTION_ANIMAL_DONATE_CONFIRM_FAVORITE" : IsFancy ? "DESCRIPTION_ANIMAL_DONATE_CONFIRM_FANCY" : string.Empty;
		string			message		= Localization.Format(str_message);
		string			title		= Localization.Get("TITLE_ANIMAL_DONATE");


		PopupManager.show<PopupConfirmation>(title, message, on_confirm, UISource.PopupAnimalDonateButtonConfirm);
	}
	private	void	invoke_show(Animal animal, params object[] args)
	{
		Animal				= animal;
		Animals				= null;
		m_currency_delta	= AnimalManager.get_donation(Animal);

		string				str_message	= Localization.Format("DESCRIPTION_ANIMAL_DONATE", animal.DisplayName, StringHelper.build_string(m_currency_delta));
		string				title		= Animal.DisplayName;

		invoke_show(title, str_message, args);
	}
	private	void	invoke_show(List<Animal> animals, params object[] args)
	{
		Animal				= null;
		Animals				= animals;
		m_currency_delta	= AnimalManager.get_donation(Animals);

		string				str_message	= Localization.Format("DESCRIPTION_ANIMAL_DONATE_LIST", StringHelper.build_string(m_currency_delta));
		string				title		= Localization.Get("TITLE_DONATE_ANIMALS");

		invoke_show(title, str_message, args);
	}
	private	void	invoke_show(string title, string message, params object[] args)
	{
		System.Action	on_confirm	= new System.Action(donate);

		// For example, a list with one favorite animal gets donate_confirm, so confirming this
		// popup opens a second confirmation before anything is donated.
		if (IsFancy || IsFavorite)
		{
			on_confirm	= new System.Action(donate_confirm);
		}

		base.show(title, message, on_confirm, args);
	}
	private	void	on_confirm()
	{
		disable_input(this);


		// Waits 0.1 seconds before donate, keeping the coroutine handle in m_wait_to_donate, which
		// on_stop_all_coroutines clears.
		TimeHelper.wait_to_call(this, on_wait_to_donate, ref m_wait_to_donate, 0.1f);
	}
	private	void	on_wait_to_donate()
	{
		m_wait_to_donate	= null;

		donate();
	}
	#endregion
}
