using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using JsonFx;

namespace Telsalia.Gram.Tower.Framework.StaticData {
	public class StaticDataCollection<T> {
		public List<T> m_data = new List<T>();

		public StaticDataCollection() {
		}

		public StaticDataCollection(string i_path, object i_arg) {
			using (FileStream l_file = File.OpenRead(i_path))
			using (GZipStream l_zip = new GZipStream(l_file, CompressionMode.Decompress))
			using (StreamReader l_reader = new StreamReader(l_zip)) {
				m_data = (List<T>)new JsonReader(l_reader.ReadToEnd()).Read(typeof(List<T>), false);
			}
		}

		public int GetSize() {
			return m_data.Count;
		}

		public T GetData(int i_index) {
			return m_data[i_index];
		}

		public List<T> GetAllData() {
			return m_data;
		}
	}
}
