using System;
using System.Collections.Generic;
using System.Diagnostics;

using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.LocalBackend;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Connection;
using Telsalia.Gram.Tower.Framework.ComLayer.Connection.LocalCommandQ;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

using UnityEngine;

namespace Telsalia.Gram.Tower.Framework.ComLayer
{
	public class Server : MonoBehaviour
	{
		[PacketAttribute ("heartbeat")]
		public class Heartbeat : BasePacket
		{
			public Heartbeat ()
			{}
		}

		private static Server _instance;
		private static GameObject _container;
		private Connection.Connection _connection;
		private CommandQueue _queue;
		private PacketRouter _router;
		private LocalBackend.LocalBackend _localBackend;
		private Stopwatch m_watch = new Stopwatch ();
		private Dictionary<string,Action> m_disconnectTriggers = new Dictionary<string, Action>();
		private Stopwatch m_heartbeat = new Stopwatch();

		// Constructor
		protected Server ()
		{
			_router = new PacketRouter ();
			_localBackend = new LocalBackend.LocalBackend ();
			_queue = new CommandQueue (_localBackend.HistoricalHandler, _localBackend.HistoricalExceptionHandler);
		}

		/// <summary>
		/// AddComponent runs the constructor. Start, and with it the first Connect, only happens on
		/// Unity's next Start pass. The container survives scene loads.
		/// </summary>
		public static Server Instance ()
		{
			if (_instance == null)
			{
				_container = new GameObject();
				_instance = (Server) _container.AddComponent (typeof(Server));
				_container.name = "(singleton) " + typeof(Server).ToString ();
				
				DontDestroyOnLoad (_container);
			}
			return _instance;
		}

		public bool IsConnected()
		{
			return _connection != null && _connection.IsConnected();
		}

		// Can be used by to monitor disconnections
		public void AddDisconnectListener(string i_key, Action i_action)
		{
			m_disconnectTriggers.Add (i_key, i_action);
		}

		public void RemoveDisconnectListener(string i_key)
		{
			if (m_disconnectTriggers.ContainsKey (i_key))
			{
				m_disconnectTriggers.Remove (i_key);
			}
		}

		private void triggerDisconnect()
		{
			foreach (var key in m_disconnectTriggers)
			{
				m_disconnectTriggers[key.Key].Invoke();
			}
		}

		// The Begining 
		private void Start ()
		{
			_connection = new Connection.Connection();
			_connection.Connect();
		}

		private void OnApplicationQuit ()
		{
			List<PacketCallback> queuedCommands = null;
			if (_connection != null)
			{
				queuedCommands = _connection.Destroy();
				_connection = null;
			}
			
			// queuedCommands stays null when no connection existed at quit.
			_queue.Close(queuedCommands);
			_router = null;
		}

		private void Update ()
		{
			// Check we are still connected
			bool recover = _connection == null;
			// Responses are drained before sending, so replies already received are routed even on
			// the frame that finds the connection lost.
			if (!recover)
			{
				// Check / Send the HeartBeat
				heartbeat ();

				// Next, Check for Responses
				receive ();
				
				// Next, Check for Requests
				if (_connection.IsConnected ()){
					send ();
				}
				else
				{
					recover = true;
				}
			}
			
			// If we don't have a Connection, we need to reconnect
			// After A while, we need to ConnectionTimeout
			if (recover)
			{
				this.recover();
			}
		}

		private void send()
		{
			if (_queue.HasItem ())
			{
				PacketCallback item = _queue.Dequeue ();
				ComTicket.Create(item.Request, item.Success, item.Exception);
				// Any sent request restarts the heartbeat interval, so a heartbeat only goes out
				// after HEARTBEAT_TIMER ms with nothing dequeued. Reset also stops the watch;
				// heartbeat() restarts it next frame.
				m_heartbeat.Reset();
			}
		}

		private void receive()
		{
			ComTicket ticket = _connection.NextToProcess ();
			// All ready tickets are routed each frame, while send() dequeues at most one request
			// per frame.
			while (ticket != null) {
				_router.route (ticket);
				ticket = _connection.NextToProcess ();
			}
		}

		private void recover()
		{
			// Start the Recovery
			if (!m_watch.IsRunning)
			{
				m_watch.Start();
			}
			
			// Recovery only acts after the connection has been missing or down for more than
			// SOCKET_CONNECTION_TIMEOUT + 1000 ms (6000 + 1000 = 7000 ms). Until then each frame
			// just keeps the watch running.
			if (m_watch.ElapsedMilliseconds > Config.SOCKET_CONNECTION_TIMEOUT + 1000)
			{
				if (_connection != null)
				{
					// Pending requests are sorted by policy. FORCE_ONLINE ones fail with code
					// 1000. OFFLINE_ENABLED ones are requeued with the local backend's historical
					// handlers, so the caller's callbacks are not called again. Any other policy
					// is neither failed nor requeued.
					List<PacketCallback> oldQueue = _connection.Destroy ();
					var newQueue = new List<PacketCallback>();

					// Go through and check each item to see if it is able to be processed
					// while we are offline.
					foreach (PacketCallback i in oldQueue)
					{
						Type t = _router.GetRequestTypeFromHandle(i.Request.h);
						var policy = RequestAttribute.GetPolicy(t);

						if (EnumRequestPolicy.FORCE_ONLINE == policy)
						{
							var ex = new RemoteException();
							ex.errorCode = 1000;
							ex.message = @"You need to be online to complete this action.";
							ex.type = "NotConnectedException";
							i.Exception(ex);
						}
						else if (EnumRequestPolicy.OFFLINE_ENABLED == policy)
						{
							// This command is ok to be sent to the local backend
							PacketCallback pC = new PacketCallback( 
							                                       i.Request, 
						                                           _localBackend.HistoricalHandler, 
							                                       _localBackend.HistoricalExceptionHandler);
							newQueue.Add(pC);
						}

					}

					_connection = null;
					_queue.AddToTop(newQueue);
				}

				triggerDisconnect();

				// A new connection is made even when _connection was already null.
				_connection = new Connection.Connection();
				_connection.Connect();
				m_watch.Stop();
				m_watch.Reset();
			}
		}

		/// <summary>
		/// OFFLINE_ENABLED requests are always run locally and also queued for playback, whatever
		/// the connection state. Others are queued only while connected. When offline, a
		/// FORCE_ONLINE request fails at once, and any other policy gets no callback at all.
		/// </summary>
		public void Request(BaseRequest i_request, Action<BaseResponse> i_success, Action<RemoteException> i_exception)
		{
			// First, check the policy of this request and determine
			// if we want to send it to the server or handle it locally
			var policy = RequestAttribute.GetPolicy(i_request.GetType());
			if (EnumRequestPolicy.OFFLINE_ENABLED == policy)
			{
				// This request need to be handled locally
				// No matter what, we are going to save this command  
				// to the local command queue to be played back later
				_queue.Enqueue( new PacketCallback( 
				                                   new Packet(i_request), 
				                                   _localBackend.HistoricalHandler, 
				                                   _localBackend.HistoricalExceptionHandler));

				// Let the local back end process it 
				// when the server is not connected
				// which means that we will handle it locally
				_localBackend.Process(i_request, i_success, i_exception);
			}
			else if (_connection != null && _connection.IsConnected())
			{
				// Make sure we are connected to the server
				_queue.Enqueue( new PacketCallback( new Packet(i_request), i_success, i_exception));
			}
			else if (EnumRequestPolicy.FORCE_ONLINE == policy)
			{
				// When we aren't connected. Make sure we throw an exception if we couldn't
				// handled locally AND we are offline.
				var ex = new RemoteException();
				ex.errorCode = 1000;
				ex.message = @"You need to be online to complete this action.";
				ex.type = "NotConnectedException";
				i_exception(ex);
			}
		}

		public void SendPacket(BasePacket i_data)
		{
			_queue.Enqueue (new PacketCallback (new Packet (i_data)));
		}

		private void heartbeat()
		{
			if (!m_heartbeat.IsRunning)
			{
				m_heartbeat.Start();
			}

			if ( m_heartbeat.ElapsedMilliseconds > Config.HEARTBEAT_TIMER )
			{
				// send a heartbeat
				SendPacket(new Heartbeat());
				m_heartbeat.Stop();
				m_heartbeat.Reset();
			}
		}


	}
}
