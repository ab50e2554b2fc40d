using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEditor;
using Xunit;

// The editor commands run as the host's `menu <path>` runs them: the [MenuItem] method with that path.
public class EditorMenuTests {
	static readonly string[] DATABASES = { "localhost-staging", "localhost-playtest" };

	static void Menu(string i_path) {
		// Single throws unless exactly one static method carries that menu path. It is invoked
		// with no arguments.
		typeof(DatabaseMenus).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Single(m => m.GetCustomAttribute<MenuItem>()?.menuItem == i_path).Invoke(null, null);
	}

	static string TempDir() {
		string l_dir = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(l_dir);
		return l_dir;
	}

	static DeckDO Deck(params string[] i_cards) {
		return new DeckDO { m_cards = i_cards.ToList() };
	}

	// Every user of both databases gets its decks' population, and FloorSelected = m_float when that deck has cards, else -1.
	[Fact]
	public void CalculateDecksSetsPopulationAndFloorSelected() {
		string l_dir = TempDir();
		// EDITOR_DB puts both databases in the temp folder. It is cleared in finally so later
		// tests do not use it.
		Environment.SetEnvironmentVariable("EDITOR_DB", l_dir);
		try {
			foreach (string l_name in DATABASES) {
				MongoDatabase l_db = GeneralDatabaseHandler.Instance().GetManager().GetDatabase(l_name);
				l_db.Save("users", new UserDO { m_id = "full", m_decks = new[] { Deck(), Deck("a", "b") }, m_float = 1 });
				// m_float indexes m_decks. Deck 1 of "empty" has no cards, so its preset
				// FloorSelected of 1 must become -1; for "full", deck 1 holds two cards, so 1
				// stays.
				l_db.Save("users", new UserDO { m_id = "empty", m_decks = new[] { Deck("c"), Deck() }, m_float = 1, FloorSelected = 1 });
			}
			Menu("Armory/UserInfo/Calculate Decks");
			foreach (string l_name in DATABASES) {
				MongoCursor l_cursor = GeneralDatabaseHandler.Instance().GetManager().GetDatabase(l_name).FindAll("users");
				List<UserDO> l_users = new List<UserDO>();
				while (l_cursor.HasNext()) l_users.Add((UserDO)l_cursor.GetNext());
				// The cursor returns users in the order they were saved.
				Assert.Equal(new[] { "full", "empty" }, l_users.Select(u => u.m_id));
				Assert.Equal(1, l_users[0].FloorSelected);
				Assert.Equal(new[] { 0, 2 }, l_users[0].m_decks.Select(d => d.m_population));
				Assert.Equal(-1, l_users[1].FloorSelected);
				Assert.Equal(new[] { 1, 0 }, l_users[1].m_decks.Select(d => d.m_population));
			}
		} finally {
			Environment.SetEnvironmentVariable("EDITOR_DB", null);
			Directory.Delete(l_dir, true);
		}
	}

	// The social games of the .dat file are written to fixed-<file> beside it, each with Facebook as its only sign-in.
	[Fact]
	public void SocialConfigWritesFixedFile() {
		string l_dir = TempDir();
		string l_cwd = Directory.GetCurrentDirectory();
		string l_folder = Path.Combine(l_dir, "C:/Users/devuser/Desktop/SocialConfigs");
		Directory.CreateDirectory(l_folder);
		List<SocialGameData> l_games = new List<SocialGameData> {
			new SocialGameData { id = "g1", name = "One", ssoTypes = new[] { "GOO" } },
			new SocialGameData { id = "g2", name = "Two" }
		};
		GzipDat.CompressDecompress(Path.Combine(l_folder, "socialgames_2.dat"), JsonFx.JsonWriter.Serialize(l_games));
		try {
			// The current directory is process-wide, so it is changed only around the menu call
			// and restored in finally.
			Directory.SetCurrentDirectory(l_dir);
			Menu("Armory/Social/Config");
		} finally {
			Directory.SetCurrentDirectory(l_cwd);
		}
		List<SocialGameData> l_fixed = new StaticDataCollection<SocialGameData>(Path.Combine(l_folder, "fixed-socialgames_2.dat"), null).GetAllData();
		Assert.Equal(new[] { "g1", "g2" }, l_fixed.Select(g => g.id));
		Assert.Equal(new[] { "One", "Two" }, l_fixed.Select(g => g.name));
		// Every game ends with FDB alone, whether it had GOO or no ssoTypes before.
		Assert.All(l_fixed, g => Assert.Equal(new[] { "FDB" }, g.ssoTypes));
		Directory.Delete(l_dir, true);
	}
}
