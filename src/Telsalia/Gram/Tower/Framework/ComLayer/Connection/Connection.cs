using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JsonFx;
using UnityEngine;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Connection
{
	[Request("login", EnumRequestPolicy.FORCE_ONLINE)]
	public class LoginReq : BaseRequest
	{
		public string userId;
		public int version;
	}

	[Response("login")]
	public class LoginRes : BaseResponse
	{
		public string userId;
		public UserDO user;
		public Dictionary<string, object> staticData;
		public bool updateRequired;
	}

	/// <summary>
	/// One TCP link to the game server: a JSON packet per line, read on a background thread.
	/// </summary>
	public class Connection
	{
		/// <summary>
		/// Set by Connect and used by ComTicket.Create; Destroy clears it only while it still
		/// points here.
		/// </summary>
		public static Connection Live;

		private readonly object m_lock = new object();
		/// <summary>
		/// Sent non-realtime tickets awaiting a reply, keyed by id; ids ascend, so Destroy returns
		/// them oldest first.
		/// </summary>
		private readonly SortedDictionary<long, ComTicket> m_pending = new SortedDictionary<long, ComTicket>();
		private readonly ConcurrentQueue<ComTicket> m_answered = new ConcurrentQueue<ComTicket>();
		private TcpClient m_client;
		private StreamWriter m_writer;
		private ComTicket m_login;
		private long m_nextId;
		private bool m_closed;
		private volatile bool m_open;
		private volatile bool m_loggedIn;

		public void Connect()
		{
			Live = this;
			LoginReq l_req = new LoginReq();
			l_req.userId = Context.Instance().Get(Context.USERID);
			l_req.version = Config.VERSION;
			// No callbacks: NextToProcess applies the login reply itself instead of handing it
			// out.
			m_login = new ComTicket(new Packet(l_req), null, null);
			Thread l_thread = new Thread(run);
			l_thread.IsBackground = true;
			l_thread.Start();
		}

		public bool IsConnected()
		{
			// An open socket is not enough; also needs an accepted login reply applied by
			// NextToProcess.
			return m_open && m_loggedIn;
		}

		public void Send(ComTicket i_ticket)
		{
			lock (m_lock)
			{
				// Ids start at 1 and are unique per connection; replies are matched on them.
				i_ticket.Request.i = ++m_nextId;
				if (!Packet.RT_PACKET.Equals(i_ticket.Request.t))
				{
					m_pending[i_ticket.Request.i] = i_ticket;
				}
				// Without a writer a request is only recorded as pending and an RT packet is
				// dropped.
				if (m_writer == null)
				{
					return;
				}
				try
				{
					m_writer.WriteLine(JsonWriter.Serialize(i_ticket.Request));
					m_writer.Flush();
				}
				catch (Exception)
				{
					// A write failure marks the link closed; the ticket stays pending.
					m_open = false;
				}
			}
		}

		public ComTicket NextToProcess()
		{
			ComTicket l_ticket;
			while (m_answered.TryDequeue(out l_ticket))
			{
				if (l_ticket != m_login)
				{
					return l_ticket;
				}
				applyLogin(l_ticket.Response);
			}
			return null;
		}

		public List<PacketCallback> Destroy()
		{
			List<PacketCallback> l_unanswered = new List<PacketCallback>();
			lock (m_lock)
			{
				// m_closed stops run from installing a socket that connects after Destroy.
				m_closed = true;
				m_open = false;
				if (m_client != null)
				{
					m_client.Close();
				}
				m_writer = null;
				foreach (ComTicket l_ticket in m_pending.Values)
				{
					if (l_ticket != m_login)
					{
						l_unanswered.Add(new PacketCallback(l_ticket.Request, l_ticket.SuccessCallback, l_ticket.ExceptionCallback));
					}
				}
				m_pending.Clear();
			}
			if (Live == this)
			{
				Live = null;
			}
			return l_unanswered;
		}

		private void run()
		{
			try
			{
				TcpClient l_client = new TcpClient();
				// On timeout the thread ends with m_open still false.
				if (!l_client.ConnectAsync(Config.GAMESERVER, Config.PORT).Wait((int)Config.SOCKET_CONNECTION_TIMEOUT))
				{
					l_client.Close();
					return;
				}
				NetworkStream l_stream = l_client.GetStream();
				StreamReader l_reader = new StreamReader(l_stream, new UTF8Encoding(false));
				lock (m_lock)
				{
					if (m_closed)
					{
						l_client.Close();
						return;
					}
					m_client = l_client;
					m_writer = new StreamWriter(l_stream, new UTF8Encoding(false));
					m_open = true;
				}
				Send(m_login);
				string l_line;
				while ((l_line = l_reader.ReadLine()) != null)
				{
					received(JsonReader.Deserialize<Packet>(l_line));
				}
			}
			catch (Exception)
			{
			}
			// End of stream or any error leaves m_open false, so IsConnected reports false.
			m_open = false;
		}

		private void received(Packet i_packet)
		{
			ComTicket l_ticket = null;
			if (Packet.RT_PACKET.Equals(i_packet.t))
			{
				// Realtime packets match no request; each gets a fresh ticket without callbacks.
				l_ticket = new ComTicket(null, null, null);
			}
			else
			{
				lock (m_lock)
				{
					if (m_pending.TryGetValue(i_packet.i, out l_ticket))
					{
						m_pending.Remove(i_packet.i);
					}
				}
			}
			// Replies with an unknown or already answered id are dropped.
			if (l_ticket != null)
			{
				l_ticket.Response = i_packet;
				m_answered.Enqueue(l_ticket);
			}
		}

		private void applyLogin(Packet i_answer)
		{
			// A refused login leaves m_loggedIn false.
			if (!Packet.REQUEST_RESPONSE.Equals(i_answer.t))
			{
				Debug.LogError("[COM] Login refused: " + i_answer.d);
				return;
			}
			LoginRes l_res = JsonReader.Deserialize<LoginRes>(i_answer.d);
			Context l_ctx = Context.Instance();
			// Read before USERDATA is overwritten below, to detect an account switch.
			UserDO l_stored = l_ctx.Get<UserDO>(Context.USERDATA);
			l_ctx.Set<string>(Context.USERID, l_res.userId, true);
			if (l_res.staticData != null)
			{
				foreach (KeyValuePair<string, object> l_entry in l_res.staticData)
				{
					l_ctx.Set<object>(l_entry.Key, l_entry.Value, true);
				}
			}
			// Server user data replaces the stored one only on first login or another account;
			// managers reload only on a switch.
			if (l_stored == null || l_stored.m_id != l_res.userId)
			{
				l_ctx.Set<UserDO>(Context.USERDATA, l_res.user, true);
				if (l_stored != null)
				{
					l_ctx.ForceManagersReload();
				}
			}
			if (l_res.updateRequired)
			{
				UpdateManager.SetUpdateRequired();
			}
			m_loggedIn = true;
		}
	}
}
