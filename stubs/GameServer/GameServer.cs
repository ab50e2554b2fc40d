// Stand-in for the game's server: a loopback TCP server speaking the client's protocol (one JSON Packet a line), with
// users kept in memory, the offline-enabled requests answered through the client's own Rules, matchmaking into rooms,
// room message relay, challenges, friends' online status and an analytics listener that prints what it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JsonFx;
using Telsalia.Gram.Tower.Framework.ComLayer.Connection;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.LocalBackend;
using Telsalia.Gram.Tower.Framework.Tools;

namespace GameServerStandIn
{
	public class GameServer
	{
		private static readonly object s_lock = new object();
		private static readonly Users s_users = new Users();

		private readonly StaticSet m_static = StaticSet.Load();
		private readonly Dictionary<string, Type> m_requests = new Dictionary<string, Type>();
		private readonly List<Client> m_clients = new List<Client>();
		private readonly Dictionary<string, Room> m_rooms = new Dictionary<string, Room>();
		private readonly Dictionary<string, Client> m_waiting = new Dictionary<string, Client>();
		private readonly Dictionary<Client, string> m_challenges = new Dictionary<Client, string>();
		private TcpListener m_listener;
		private TcpListener m_analytics;

		private GameServer()
		{
			foreach (Type l_type in typeof(BaseRequest).Assembly.GetTypes())
			{
				string l_handle = l_type.IsSubclassOf(typeof(BaseRequest)) ? Packet.HandleOf(l_type) : null;
				if (l_handle != null)
				{
					m_requests[l_handle] = l_type;
				}
			}
		}

		public static GameServer Start(int i_port, int i_analyticsPort)
		{
			GameServer l_server = new GameServer();
			l_server.m_listener = listen(i_port, l_server.serve);
			l_server.m_analytics = listen(i_analyticsPort, l_server.printAnalytics);
			Console.WriteLine("[server] listening on 127.0.0.1:" + i_port + ", analytics on " + i_analyticsPort);
			return l_server;
		}

		public void Stop()
		{
			m_listener.Stop();
			m_analytics.Stop();
			lock (s_lock)
			{
				foreach (Client l_client in m_clients.ToArray())
				{
					l_client.Tcp.Close();
				}
			}
		}

		private static TcpListener listen(int i_port, Action<TcpClient> i_serve)
		{
			TcpListener l_listener = new TcpListener(IPAddress.Loopback, i_port);
			l_listener.Start();
			Thread l_accept = new Thread(() => {
				try
				{
					while (true)
					{
						TcpClient l_tcp = l_listener.AcceptTcpClient();
						Thread l_thread = new Thread(() => i_serve(l_tcp));
						l_thread.IsBackground = true;
						l_thread.Start();
					}
				}
				catch (Exception)
				{
				}
			});
			l_accept.IsBackground = true;
			l_accept.Start();
			return l_listener;
		}

		private void printAnalytics(TcpClient i_tcp)
		{
			try
			{
				StreamReader l_reader = new StreamReader(i_tcp.GetStream(), Encoding.UTF8);
				string l_line;
				while ((l_line = l_reader.ReadLine()) != null)
				{
					Console.WriteLine("[analytics] " + l_line);
				}
			}
			catch (Exception)
			{
			}
			i_tcp.Close();
		}

		private void serve(TcpClient i_tcp)
		{
			Client l_client = new Client(i_tcp);
			lock (s_lock)
			{
				m_clients.Add(l_client);
			}
			try
			{
				StreamReader l_reader = new StreamReader(i_tcp.GetStream(), Encoding.UTF8);
				string l_line;
				while ((l_line = l_reader.ReadLine()) != null)
				{
					try
					{
						Packet l_packet = JsonReader.Deserialize<Packet>(l_line);
						lock (s_lock)
						{
							handle(l_client, l_packet);
						}
					}
					catch (Exception l_ex)
					{
						Console.WriteLine("[server] bad packet from " + l_client.UserId + ": " + l_ex.Message);
					}
				}
			}
			catch (Exception)
			{
			}
			i_tcp.Close();
			lock (s_lock)
			{
				dropped(l_client);
			}
		}

		private void handle(Client i_client, Packet i_packet)
		{
			if (i_packet.h == "login")
			{
				login(i_client, i_packet);
			}
			else if (i_client.UserId == null)
			{
				refuse(i_client, i_packet, new RemoteException("NotLoggedIn", "Log in first."));
			}
			else if (Packet.RT_PACKET.Equals(i_packet.t))
			{
				realTime(i_client, i_packet);
			}
			else if (!m_requests.ContainsKey(i_packet.h))
			{
				refuse(i_client, i_packet, new RemoteException("UnknownRequest", "No request " + i_packet.h + "."));
			}
			else
			{
				BaseRequest l_request = (BaseRequest)new JsonReader(i_packet.d).Read(m_requests[i_packet.h], false);
				try
				{
					BaseResponse l_response = new Answers(this, i_client, s_users, m_static).Answer(l_request);
					answer(i_client, i_packet, l_response);
					Console.WriteLine("[server] " + i_client.UserId + ": " + i_packet.h);
				}
				catch (RuleException l_refusal)
				{
					refuse(i_client, i_packet, l_refusal.Remote);
				}
				catch (Exception l_ex)
				{
					refuse(i_client, i_packet, new RemoteException("ServerError", l_ex.Message));
				}
			}
		}

		private void login(Client i_client, Packet i_packet)
		{
			LoginReq l_req = JsonReader.Deserialize<LoginReq>(i_packet.d);
			UserDO l_user = s_users.Get(l_req.userId) ?? s_users.Register(l_req.userId, m_static);
			i_client.UserId = l_user.m_id;
			LoginRes l_res = new LoginRes();
			l_res.success = true;
			l_res.userId = l_user.m_id;
			l_res.user = l_user;
			l_res.staticData = m_static.Raw;
			int l_minVersion;
			l_res.updateRequired = int.TryParse(Environment.GetEnvironmentVariable("MIN_VERSION"), out l_minVersion) && l_req.version < l_minVersion;
			answer(i_client, i_packet, l_res);
			Console.WriteLine("[server] " + l_user.m_id + " logged in (version " + l_req.version + ")");
			TellFriends(l_user, 1);
		}

		private void dropped(Client i_client)
		{
			m_clients.Remove(i_client);
			foreach (Room l_room in new List<Room>(m_rooms.Values))
			{
				leave(i_client, l_room);
			}
			foreach (string l_kind in new List<string>(m_waiting.Keys))
			{
				if (m_waiting[l_kind] == i_client)
				{
					m_waiting.Remove(l_kind);
				}
			}
			m_challenges.Remove(i_client);
			if (i_client.UserId != null && Online(i_client.UserId) == 0)
			{
				TellFriends(s_users.Get(i_client.UserId), 0);
			}
		}

		private void realTime(Client i_client, Packet i_packet)
		{
			if (i_packet.h == "friendly" || i_packet.h == "ranked")
			{
				Client l_other;
				if (m_waiting.TryGetValue(i_packet.h, out l_other) && l_other != i_client)
				{
					m_waiting.Remove(i_packet.h);
					pair(i_packet.h, l_other, i_client);
				}
				else
				{
					m_waiting[i_packet.h] = i_client;
				}
			}
			else if (i_packet.h == "challenge")
			{
				challenge(i_client, JsonReader.Deserialize<MultiplayerManager.Challenge>(i_packet.d).challengeUser);
			}
			else if (i_packet.h == "rm")
			{
				roomMessage(i_client, JsonReader.Deserialize<RoomMessage>(i_packet.d));
			}
		}

		private void pair(string i_kind, Client i_first, Client i_second)
		{
			string l_roomId = (string)ObjectId.NewObjectId();
			MultiplayerManager.Friendly l_friendly = new MultiplayerManager.Friendly();
			l_friendly.roomId = l_roomId;
			MultiplayerManager.Ranked l_ranked = new MultiplayerManager.Ranked();
			l_ranked.roomId = l_roomId;
			BasePacket l_match = i_kind == "ranked" ? (BasePacket)l_ranked : l_friendly;
			i_first.Push(l_match);
			i_second.Push(l_match);
			Console.WriteLine("[server] " + i_kind + " room " + l_roomId + ": " + i_first.UserId + " vs " + i_second.UserId);
		}

		private void challenge(Client i_client, string i_target)
		{
			Client l_target = m_clients.Find(l => l.UserId == i_target);
			string l_asked;
			if (l_target == null)
			{
				return;
			}
			if (m_challenges.TryGetValue(l_target, out l_asked) && l_asked == i_client.UserId)
			{
				m_challenges.Remove(l_target);
				pair("friendly", l_target, i_client);
				return;
			}
			m_challenges[i_client] = i_target;
			MultiplayerManager.Challenge l_packet = new MultiplayerManager.Challenge();
			l_packet.challengeUser = i_client.UserId;
			l_target.Push(l_packet);
		}

		private void roomMessage(Client i_client, RoomMessage i_msg)
		{
			Room l_room;
			if (!m_rooms.TryGetValue(i_msg.id ?? "", out l_room) && i_msg.mt == RoomMessage.JOIN)
			{
				l_room = new Room(i_msg.id);
				m_rooms[i_msg.id] = l_room;
			}
			if (l_room == null || (i_msg.mt != RoomMessage.JOIN && !l_room.Members.Contains(i_client)))
			{
				return;
			}
			i_msg.userId = i_client.UserId;
			switch (i_msg.mt)
			{
				case RoomMessage.JOIN:
					if (l_room.Members.Contains(i_client))
					{
						return;
					}
					l_room.Members.Add(i_client);
					l_room.UserVars[i_client.UserId] = i_msg.uv ?? new Dictionary<string, string>();
					i_client.Push(l_room.Join(i_client.UserId));
					foreach (Client l_other in l_room.Members)
					{
						if (l_other != i_client)
						{
							l_other.Push(l_room.Join(i_client.UserId));
							i_client.Push(l_room.Join(l_other.UserId));
						}
					}
					return;
				case RoomMessage.LEAVE:
					leave(i_client, l_room);
					return;
				case RoomMessage.SETROOMVAR:
					l_room.RoomVars[i_msg.rvk] = i_msg.rvv;
					break;
				case RoomMessage.REMROOMVAR:
					l_room.RoomVars.Remove(i_msg.rvk);
					break;
				case RoomMessage.SETUSERVAR:
					l_room.UserVars[i_client.UserId][i_msg.uvk] = i_msg.uvv;
					break;
				case RoomMessage.REMUSERVAR:
					l_room.UserVars[i_client.UserId].Remove(i_msg.uvk);
					break;
			}
			l_room.ToOthers(i_client, i_msg);
		}

		private void leave(Client i_client, Room i_room)
		{
			if (i_room.Members.Remove(i_client))
			{
				RoomMessage l_leave = new RoomMessage();
				l_leave.id = i_room.Id;
				l_leave.mt = RoomMessage.LEAVE;
				l_leave.userId = i_client.UserId;
				i_room.ToOthers(i_client, l_leave);
				i_room.UserVars.Remove(i_client.UserId);
			}
			if (i_room.Members.Count == 0)
			{
				m_rooms.Remove(i_room.Id);
			}
		}

		public int Online(string i_userId)
		{
			return m_clients.Exists(l => l.UserId == i_userId) ? 1 : 0;
		}

		public void Push(string i_userId, BasePacket i_packet)
		{
			foreach (Client l_client in m_clients)
			{
				if (l_client.UserId == i_userId)
				{
					l_client.Push(i_packet);
				}
			}
		}

		public void MigrateOnSync(Client i_client, string i_userId)
		{
			i_client.MigrateTo = i_userId;
		}

		public void TellFriends(UserDO i_user, int i_online)
		{
			if (i_user.m_profile.m_fbid == null)
			{
				return;
			}
			SocialManager.Social l_social = new SocialManager.Social();
			l_social.userId = i_user.m_id;
			l_social.isOnline = i_online;
			foreach (Client l_client in m_clients)
			{
				if (l_client.UserId != null && l_client.UserId != i_user.m_id && s_users.FriendFbIds(l_client.UserId).Contains(i_user.m_profile.m_fbid))
				{
					l_client.Push(l_social);
				}
			}
		}

		private static void answer(Client i_client, Packet i_request, BaseResponse i_response)
		{
			i_client.Send(reply(i_request, Packet.REQUEST_RESPONSE, JsonWriter.Serialize(i_response)));
		}

		private static void refuse(Client i_client, Packet i_request, RemoteException i_exception)
		{
			Console.WriteLine("[server] refused " + i_request.h + ": " + i_exception);
			i_client.Send(reply(i_request, Packet.ERROR, JsonWriter.Serialize(i_exception)));
		}

		private static Packet reply(Packet i_request, string i_kind, string i_data)
		{
			Packet l_reply = new Packet();
			l_reply.i = i_request.i;
			l_reply.t = i_kind;
			l_reply.h = i_request.h;
			l_reply.d = i_data;
			return l_reply;
		}

		public class Client
		{
			public readonly TcpClient Tcp;
			public string UserId;
			public string MigrateTo;
			private readonly StreamWriter m_writer;

			public Client(TcpClient i_tcp)
			{
				Tcp = i_tcp;
				m_writer = new StreamWriter(i_tcp.GetStream(), new UTF8Encoding(false));
			}

			public void Push(BasePacket i_packet)
			{
				Send(new Packet(i_packet));
			}

			public void Send(Packet i_packet)
			{
				try
				{
					m_writer.WriteLine(JsonWriter.Serialize(i_packet));
					m_writer.Flush();
				}
				catch (Exception)
				{
				}
			}
		}

		private class Room
		{
			public readonly string Id;
			public readonly List<Client> Members = new List<Client>();
			public readonly Dictionary<string, string> RoomVars = new Dictionary<string, string>();
			public readonly Dictionary<string, Dictionary<string, string>> UserVars = new Dictionary<string, Dictionary<string, string>>();

			public Room(string i_id)
			{
				Id = i_id;
			}

			public RoomMessage Join(string i_userId)
			{
				RoomMessage l_join = new RoomMessage();
				l_join.id = Id;
				l_join.mt = RoomMessage.JOIN;
				l_join.userId = i_userId;
				l_join.uv = new Dictionary<string, string>(UserVars[i_userId]);
				l_join.rv = new Dictionary<string, string>(RoomVars);
				return l_join;
			}

			public void ToOthers(Client i_from, RoomMessage i_msg)
			{
				foreach (Client l_member in Members)
				{
					if (l_member != i_from)
					{
						l_member.Push(i_msg);
					}
				}
			}
		}
	}
}
