/*
 * Adds a Unity editor menu command that walks every document in the "users" collection of two
 * Mongo databases in turn. For each user it recomputes each deck's population and sets
 * FloorSelected from whether the deck at index m_float exists, then saves the user back. The
 * dialogs only pause the run so the operator can point the local Mongo at the named database
 * before that pass starts.
 */
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEditor;
using UnityEngine;

public class DatabaseMenus : EditorWindow {
	public DatabaseMenus() {
		EditorWindow.GetWindow(typeof(DatabaseMenus), false, "DB MENU");
	}

	[MenuItem("Armory/UserInfo/Calculate Decks", false, 2)]
	public static void CalculateDecksCreateMenu() {
		EditorUtility.DisplayDialog("Calculate Decks!", "User deck and floorSelected will be set according to its deckList population.\n\nPlease, select mongo before continuing.", "Ok");
		
		// Two passes: i == 0 uses the staging connection name and i == 1 the playtest one.
		for (int i=0; i<2; i++) {
			EditorUtility.DisplayDialog("MongoDB", "Select the Mongo DB: " + (i==0?"armory_staging":"armory_playtest"), "Ok");
			
			long USER_COUNT = 0;
			const long INTERVAL = 10000L;
			
			MongoDatabase l_db = GeneralDatabaseHandler.Instance().GetManager().GetDatabase(i==0?"localhost-staging":"localhost-playtest");
			MongoCursor l_cursor = l_db.FindAll("users");
			while (l_cursor.HasNext()) {
				USER_COUNT++;
				UserDO l_user = (UserDO)l_cursor.GetNext();
				UnityEngine.Debug.Log("USER ("  + USER_COUNT + ") ID - " + l_user.m_id);
				bool l_changed = false;
				for (int b = 0; b < l_user.m_decks.Length; b++) {
					DeckDO l_deck = l_user.m_decks[b];
					l_deck.SetPopulation();
					l_user.m_decks[b] = l_deck;
				}

				// Just check and ignore with no error. Not quite perfect, but working for now as no card or deck should be erased after filling
				DeckDO l_curFloorDeck = l_user.m_decks[l_user.m_float];
				if (l_curFloorDeck.Exists()) {
					l_user.FloorSelected = l_user.m_float;
				} else {
					l_user.FloorSelected = -1;
					UnityEngine.Debug.Log("Floor = -1");
				}
				l_changed = true;
				
				if (l_changed) {
					UnityEngine.Debug.Log("Saving user " + USER_COUNT); 
					
					// Force user to be saved
					l_db.Save("users", l_user);
				}
				// Progress is logged once per 10000 users, e.g. after user 10000, 20000 and so on.
				if (USER_COUNT % INTERVAL == 0) {
					UnityEngine.Debug.Log("Executed up to " + USER_COUNT + " for database " + (i==0?"localhost-staging":"localhost-playtest")); 
				}
			}
			UnityEngine.Debug.Log("Done! Newly save database ready!");
		}
	}
}
