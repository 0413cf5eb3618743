/*
 * Candy product needing no player level, available only once unlock has stored its saved flag.
 */
using UnityEngine;

public class ProductCandyQuickBuy : ProductCandy
{
	private const string SAVE_KEY_IS_UNLOCKED = "ProductCandyQuickBuy::IsUnlocked";

	public override bool IsAvailable
	{
		get
		{
			return SaveSystem.get_bool(SAVE_KEY_IS_UNLOCKED, false);
		}
	}

	public override int PlayerLevelRequirement
	{
		get
		{
			return 0;
		}
	}

	public ProductCandyQuickBuy()
	{
	}

	public static void unlock()
	{
		SaveSystem.set_bool(SAVE_KEY_IS_UNLOCKED, true);
	}
}
