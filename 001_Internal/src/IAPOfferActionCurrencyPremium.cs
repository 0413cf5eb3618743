/*
 * Holds the premium currency count for an IAP offer action; the count is read from its config
 * value and reported as its consumable count.
 */
using UnityEngine;

[IAPOfferActionName("CurrencyPremium")]
public class IAPOfferActionCurrencyPremium : IAPOfferActionConsumable
{
	[SerializeField] private int m_amount;

	public override bool initialize(string val)
	{
		int temp = 0;
		// Rejects anything that is not a positive whole number, logging a warning and leaving
		// m_amount unchanged.
		if (!int.TryParse(val, out temp) || temp <= 0)
		{
			Debug.LogWarning(name + " was given an invalid value: " + val);
			return false;
		}
		m_amount = temp;
        return true;
    }
	public override void unlock_from_purchase()
	{
		if (m_amount <= 0)
			return;
	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}
