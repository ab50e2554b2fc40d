using System;
using System.Collections.Generic;
using JsonFx;
using UnityEngine;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Connection.LocalCommandQ
{
	/// <summary>
	/// Requests waiting to be sent, oldest first. The offline-made ones (historical handlers) left
	/// at Close are kept in PlayerPrefs and replayed at the next start.
	/// </summary>
	public class CommandQueue
	{
		public static readonly string PREFS_KEY = "commandQueue";

		private readonly List<PacketCallback> m_items = new List<PacketCallback>();
		private readonly Action<BaseResponse> m_historical;
		private readonly Action<RemoteException> m_historicalException;

		public CommandQueue(Action<BaseResponse> i_historicalHandler, Action<RemoteException> i_historicalExceptionHandler)
		{
			m_historical = i_historicalHandler;
			m_historicalException = i_historicalExceptionHandler;
			// Restored items get the historical handlers, as the original callbacks can't survive
			// a restart; the key is deleted so they replay once.
			if (PlayerPrefs.HasKey(PREFS_KEY))
			{
				foreach (Packet l_packet in JsonReader.Deserialize<List<Packet>>(PlayerPrefs.GetString(PREFS_KEY)))
				{
					m_items.Add(new PacketCallback(l_packet, m_historical, m_historicalException));
				}
				PlayerPrefs.DeleteKey(PREFS_KEY);
				PlayerPrefs.Save();
			}
		}

		public bool HasItem()
		{
			return m_items.Count > 0;
		}

		/// <summary>
		/// Throws on an empty queue; check HasItem first.
		/// </summary>
		public PacketCallback Dequeue()
		{
			PacketCallback l_item = m_items[0];
			m_items.RemoveAt(0);
			return l_item;
		}

		public void Enqueue(PacketCallback i_item)
		{
			m_items.Add(i_item);
		}

		public void AddToTop(List<PacketCallback> i_items)
		{
			m_items.InsertRange(0, i_items);
		}

		/// <summary>
		/// Unanswered items go back in front to keep order; only those with the historical success
		/// handler are persisted, the rest are dropped.
		/// </summary>
		public void Close(List<PacketCallback> i_pending)
		{
			List<Packet> l_kept = new List<Packet>();
			if (i_pending != null)
			{
				m_items.InsertRange(0, i_pending);
			}
			foreach (PacketCallback l_item in m_items)
			{
				if (l_item.Success != null && l_item.Success.Equals(m_historical))
				{
					l_kept.Add(l_item.Request);
				}
			}
			m_items.Clear();
			if (l_kept.Count > 0)
			{
				PlayerPrefs.SetString(PREFS_KEY, JsonWriter.Serialize(l_kept));
			}
			else
			{
				PlayerPrefs.DeleteKey(PREFS_KEY);
			}
			PlayerPrefs.Save();
		}
	}
}
