using System;
using System.Threading;

namespace Telsalia.Gram.Tower.Framework.Tools {
	public class ObjectId {
		private static readonly byte[] m_machine = Guid.NewGuid().ToByteArray();
		private static int m_counter = new Random().Next();

		private string m_value;

		private ObjectId(string i_value) {
			m_value = i_value;
		}

		public static ObjectId NewObjectId() {
			long l_seconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			int l_count = Interlocked.Increment(ref m_counter) & 0xFFFFFF;
			return new ObjectId(l_seconds.ToString("x8") + BitConverter.ToString(m_machine, 0, 5).Replace("-", "").ToLower() + l_count.ToString("x6"));
		}

		public static explicit operator string(ObjectId i_id) {
			return i_id.m_value;
		}

		public override string ToString() {
			return m_value;
		}
	}
}
