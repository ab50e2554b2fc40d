using System.Collections.Generic;
using JsonFx;
using Telsalia.Gram.Tower.Framework.Data;

namespace Telsalia.Gram.Tower.Framework.ComLayer.UO {
/// <summary>
/// A card list as the JSON text kept in a PVP room variable.
/// </summary>
public static class CardWrapper {

	public static string toJson(List<CardDO> i_cards) {
		return JsonWriter.Serialize(i_cards);
	}

	public static List<CardDO> fromJson(string i_json) {
		return JsonReader.Deserialize<List<CardDO>>(i_json);
	}
}
}
