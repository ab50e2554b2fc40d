using System.Collections.Generic;

public class CurrencyData {

	string m_type;
	long m_amount;

	public CurrencyData(string i_type, long i_amount) {
		m_type = i_type;
		m_amount = i_amount;
	}

	/// <summary>
	/// i_index fills {0} of the localized text, the amount {1} and the currency type {2}.
	/// </summary>
	public object GetContent(int i_index) {
		return LocalizationMan.Instance().GetValue("shop_currency_content", new List<string>() { i_index + "", m_amount + "", m_type });
	}
}
