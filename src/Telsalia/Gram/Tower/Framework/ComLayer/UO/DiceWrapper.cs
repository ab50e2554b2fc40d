using System.Collections.Generic;
using JsonFx;
using Telsalia.Gram.Tower.Framework.Data;

namespace Telsalia.Gram.Tower.Framework.ComLayer.UO {
/// <summary>
/// The dice of a roll as the JSON text kept in a PVP room variable.
/// </summary>
public static class DiceWrapper {

	public static string toJson(List<DiceDO> i_dice) {
		return JsonWriter.Serialize(i_dice);
	}

	public static List<DiceDO> fromJson(string i_json) {
		return JsonReader.Deserialize<List<DiceDO>>(i_json);
	}
}
}
