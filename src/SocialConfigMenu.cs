/*
 * Editor menu command that loads a social game data file and sets every entry's ssoTypes to the
 * single value "FDB". It then passes the entries as JSON to GzipDat.CompressDecompress with a
 * "fixed-" file name in the same folder. It asks for confirmation first and shows an extra warning
 * when the selected server is localhost.
 */
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEditor;
using UnityEngine;

public class SocialConfigMenu : EditorWindow {

	[MenuItem("Armory/Social/Config", false, 2)]
	public static void CreateConfigurationsMenu() {
		bool isLocalhost = (AdapnConfig.Instance().SELECTED == AdapnConfig.LOCALHOST);
		// Choosing No returns before any file is read or written.
		if (!EditorUtility.DisplayDialog("Fixing user data for the selected server: " + AdapnConfig.Instance().SELECTED, "About to modify usersummary. Previous usersummary will be completely overwritten, along with all game info", "Ok", "No")) {
			return;
		}

		if (isLocalhost) {
			EditorUtility.DisplayDialog("VERY IMPORTANT", "YOU ARE ABOUT TO MODIFY THE LOCALHOST! - PLEASE AFTER EXECUTION RESTART THE DB ON THE FOLLOWING ORDER: MONGO ON, TOWERSERVER ON", "Ok");
		}
		
		// Split social games
		const string SOCIALGAMES_SPLIT_PATH = "C:/Users/devuser/Desktop/SocialConfigs/";
		const string SOCIALGAMES_SPLIT_FILE = "socialgames_2.dat";
		
		Debug.Log("Loading file: " + SOCIALGAMES_SPLIT_PATH + SOCIALGAMES_SPLIT_FILE);
        StaticDataCollection<SocialGameData> l_socCol = new StaticDataCollection<SocialGameData>(SOCIALGAMES_SPLIT_PATH + SOCIALGAMES_SPLIT_FILE, null);
        string l_all = string.Empty;
		foreach (SocialGameData l_soc in l_socCol.GetAllData()) {
			l_soc.ssoTypes = new[] {"FDB"};
        	// l_all only collects the ids for the log line below.
        	l_all += l_soc.id + "; ";
		}

		Debug.Log("Processing game: " + l_all);
        GzipDat.CompressDecompress(SOCIALGAMES_SPLIT_PATH + "fixed-" + SOCIALGAMES_SPLIT_FILE, JsonFx.JsonWriter.Serialize(l_socCol.GetAllData()));
        Debug.Log("Processing done. New game file: " + SOCIALGAMES_SPLIT_PATH + "fixed-" + SOCIALGAMES_SPLIT_FILE);
	}

}
