// Stand-in for the editor's Mongo-like database tooling (GeneralDatabaseHandler, MongoDatabase, MongoCursor, AdapnConfig,
// GzipDat): a document store of JSON files under the EDITOR_DB setting (default "editor-db"), a folder per database and
// a file per collection, each document kept with its type name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GeneralDatabaseHandler {
	static readonly GeneralDatabaseHandler s_instance = new GeneralDatabaseHandler();

	public static GeneralDatabaseHandler Instance() {
		return s_instance;
	}

	public DatabaseManager GetManager() {
		return new DatabaseManager();
	}
}

public class DatabaseManager {
	public MongoDatabase GetDatabase(string i_name) {
		return new MongoDatabase(Path.Combine(Environment.GetEnvironmentVariable("EDITOR_DB") ?? "editor-db", i_name));
	}
}

public class MongoDatabase {
	readonly string m_folder;

	public MongoDatabase(string i_folder) {
		m_folder = i_folder;
	}

	string FileOf(string i_collection) {
		return Path.Combine(m_folder, i_collection + ".json");
	}

	JArray Load(string i_collection) {
		string l_file = FileOf(i_collection);
		return File.Exists(l_file) ? JArray.Parse(File.ReadAllText(l_file)) : new JArray();
	}

	public MongoCursor FindAll(string i_collection) {
		JsonSerializer l_json = JsonSerializer.Create(JsonFx.JsonReader.s_settings);
		return new MongoCursor(Load(i_collection).Select(l => l["doc"].ToObject(Type.GetType((string)l["_type"], true), l_json)).ToList());
	}

	public void Save(string i_collection, object i_document) {
		JArray l_docs = Load(i_collection);
		Type l_type = i_document.GetType();
		JObject l_entry = new JObject {
			{ "_type", l_type.FullName + ", " + l_type.Assembly.GetName().Name },
			{ "doc", JObject.FromObject(i_document, JsonSerializer.Create(JsonFx.JsonReader.s_settings)) }
		};
		string l_id = IdOf(l_entry["doc"]);
		JToken l_old = l_id == null ? null : l_docs.FirstOrDefault(l => IdOf(l["doc"]) == l_id);
		if (l_old != null) l_old.Replace(l_entry);
		else l_docs.Add(l_entry);
		Directory.CreateDirectory(m_folder);
		File.WriteAllText(FileOf(i_collection), l_docs.ToString());
	}

	static string IdOf(JToken i_doc) {
		JToken l_id = i_doc["m_id"] ?? i_doc["id"];
		return l_id == null || l_id.Type == JTokenType.Null ? null : l_id.ToString(Formatting.None);
	}
}

public class MongoCursor {
	readonly List<object> m_docs;
	int m_next;

	public MongoCursor(List<object> i_docs) {
		m_docs = i_docs;
	}

	public bool HasNext() {
		return m_next < m_docs.Count;
	}

	public object GetNext() {
		return m_docs[m_next++];
	}
}

public class AdapnConfig {
	public static readonly string LOCALHOST = "localhost";
	static readonly AdapnConfig s_instance = new AdapnConfig();

	public static AdapnConfig Instance() {
		return s_instance;
	}

	public string SELECTED {
		get { return Environment.GetEnvironmentVariable("EDITOR_SERVER") ?? LOCALHOST; }
	}
}

public static class GzipDat {
	public static void CompressDecompress(string i_path, string i_content) {
		using (FileStream l_file = File.Create(i_path))
		using (GZipStream l_zip = new GZipStream(l_file, CompressionMode.Compress)) {
			byte[] l_bytes = Encoding.UTF8.GetBytes(i_content);
			l_zip.Write(l_bytes, 0, l_bytes.Length);
		}
	}
}
