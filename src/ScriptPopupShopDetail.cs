using System.Collections.Generic;
using LitJson;

// The shop's package detail: its name and price (gem, else gold, else heart).
public class ScriptPopupShopDetail : ScriptPopupBase
{
	public UILabel m_nameLabel;
	public UILabel m_priceLabel;

	public void InvenDetail_Init(UnityEngine.GameObject _shop, JsonData _package, Dictionary<string, JsonData> _prices)
	{
		m_nameLabel.text = (string)_package["name"];
		foreach (string key in new string[] { "buy_gem", "buy_gold", "buy_heart" })
		{
			if (_package.ContainsKey(key) && (int)_package[key] > 0)
			{
				m_priceLabel.text = ((int)_package[key]).ToString();
				break;
			}
		}
	}
}
