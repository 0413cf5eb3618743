/*
 * Builds the text for a pack's info panel: the pack's premium amount, then the names of its
 * non-animal products, then any gift currencies that no product already covers, while animal
 * products fill the m_display_animal slots in order. A product without a Pack gift leaves the
 * panel untouched.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WidgetProductInfo : WidgetFeatureInfo
{
	[SerializeField] private WidgetAnimalInfo[] m_display_animal;
	public void	populate(ProductIAP product_iap)
	{
		GiftWithPurchase gift = product_iap.Gifts.find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
		if (gift == null) return;
		NGUITools.SetActive(m_display_animal, false);
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(StringHelper.build_string(CurrencyType.Premium, product_iap.get_amount(CurrencyType.Premium, true, true)));
		int display_animal_index = 0;
		List<CurrencyDelta> currencys_temp = gift.get_currencys();
		for (int i = 0; i < gift.Products.Length; ++i)
		{
			ProductStandard product_standard = gift.Products[i];
			ProductAnimal product_animal = product_standard as ProductAnimal;
			if (product_animal != null)
			{
				NGUITools.SetActive(m_display_animal[display_animal_index], true);
				// The index advances once per animal, so the gift can hold at most
				// m_display_animal.Length animals.
				m_display_animal[display_animal_index++].populate(product_animal.Definition, product_animal.IsFancy);
			}
			else
			{
				sb.AppendLine(product_standard.DisplayName);

				// remove currencys that were populated in the products of this pack from the currencys temp list
				currencys_temp.RemoveAll(x => x.CurrencyType == product_standard.CurrencyType);
			}
		}
		for (int i = 0; i < currencys_temp.Count; ++i)
			sb.AppendLine(StringHelper.build_string(currencys_temp[i]));
		set_info(sb.ToString().Trim());
	}
}
