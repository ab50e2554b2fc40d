using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using JsonFx;
using Time = Telsalia.Gram.Tower.Framework.Tools.Time;

namespace Telsalia.Gram.Tower.Framework {
	public class Analytics : ManagerBase<Analytics> {
		public static readonly string USER = "user";
		public static readonly string HEARTBEAT = "heartbeat";
		private const int CONNECT_TIMEOUT = 3000;

		/// <summary>
		/// Static so sendEvent needs no instance; every access is locked because send runs on a
		/// pool thread.
		/// </summary>
		private static readonly List<string> s_queue = new List<string>();

		private long m_nextHeartbeat;
		private long m_retryAt;
		private volatile bool m_sending;

		private Analytics() {
		}

		public static void sendEvent(string i_name, Dictionary<string, object> i_data = null) {
			Dictionary<string, object> l_event = new Dictionary<string, object>();
			l_event["name"] = i_name;
			l_event["userId"] = Context.Instance().Get(Context.USERID);
			l_event["time"] = Time.CurrentTimeInMillis();
			l_event["data"] = i_data;
			string l_line = JsonWriter.Serialize(l_event);
			lock (s_queue) {
				s_queue.Add(l_line);
			}
		}

		void Update() {
			long l_now = Time.CurrentTimeInMillis();
			// m_nextHeartbeat starts at 0, so the first Update sends a heartbeat at once.
			if (l_now >= m_nextHeartbeat) {
				m_nextHeartbeat = l_now + Config.ANALYTICS_HEARTBEAT;
				sendEvent(HEARTBEAT);
			}
			// At most one batch in flight; after a failure nothing is sent until m_retryAt.
			if (m_sending || l_now < m_retryAt) {
				return;
			}
			List<string> l_batch;
			lock (s_queue) {
				if (s_queue.Count == 0) {
					return;
				}
				// Copy and clear under one lock, so events added meanwhile go to the next batch.
				l_batch = new List<string>(s_queue);
				s_queue.Clear();
			}
			m_sending = true;
			ThreadPool.QueueUserWorkItem(l => send(l_batch));
		}

		private void send(List<string> i_batch) {
			try {
				using (TcpClient l_client = new TcpClient()) {
					if (!l_client.ConnectAsync(Config.ANALYTICS_HOST, Config.ANALYTICS_PORT).Wait(CONNECT_TIMEOUT)) {
						throw new IOException("analytics connect timeout");
					}
					using (StreamWriter l_writer = new StreamWriter(l_client.GetStream())) {
						foreach (string l_line in i_batch) {
							l_writer.Write(l_line + "\n");
						}
					}
				}
			} catch (Exception) {
				lock (s_queue) {
					// The failed batch goes back in front, ahead of newer events, keeping order.
					s_queue.InsertRange(0, i_batch);
				}
				m_retryAt = Time.CurrentTimeInMillis() + Config.ANALYTICS_RETRY_AFTER;
			} finally {
				m_sending = false;
			}
		}
	}
}
