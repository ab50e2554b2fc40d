using System;
using System.Collections.Generic;
using System.Reflection;

using JsonFx;
using UnityEngine;

using Telsalia.Gram.Tower.Framework.LocalBackend;
using Telsalia.Gram.Tower.Framework.ComLayer.Connection;
using Telsalia.Gram.Tower.Framework.ComLayer.Connection.LocalCommandQ;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework;

namespace Telsalia.Gram.Tower.Framework.ComLayer
{
	/// <summary>
	/// Singleton entry point for processing the responses from our 
	/// remote service layer.
	/// </summary>
	public class PacketRouter
	{
		// The Response map
		private Dictionary<string, Type> m_responseMap;

		// The Requests map
		private Dictionary<string, Type> m_requestMap;

		// Constructor
		public PacketRouter ()
		{
			m_responseMap = new Dictionary<string, Type> ();
			m_requestMap = new Dictionary<string, Type> ();

			// Scans every loaded assembly once, at construction. A second type using an already
			// registered handle makes Dictionary.Add throw ArgumentException. A type carrying both
			// attributes is only mapped as a response, because of the else-if.
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
					if (type.IsDefined(typeof(ResponseAttribute), true))
					{
						// The http://forum.unity3d.com/threads/51302-GetCustomAttributes()-%E2%80%93-Multiple-Attributes
						var attributes = Attribute.GetCustomAttributes(type);
						// GetCustomAttributes returns every attribute instance, so a type with
						// several ResponseAttribute handles is mapped under each of them.
						foreach(var a in attributes)
						{
							if(a is ResponseAttribute)
							{
								var attr = (ResponseAttribute)a;
								m_responseMap.Add(attr.GetHandle(), type);
							}
	           			}
					}
					else if (type.IsDefined(typeof(RequestAttribute), true))
					{
						// The http://forum.unity3d.com/threads/51302-GetCustomAttributes()-%E2%80%93-Multiple-Attributes
						var attributes = Attribute.GetCustomAttributes(type);
						foreach(var a in attributes)
						{
							if(a is RequestAttribute)
							{
								var attr = (RequestAttribute)a;
								m_requestMap.Add(attr.GetHandle(), type);
							}
	           			}
					}
                }
            }
		}

		public void route(ComTicket i_ticket)
		{
			Packet response = i_ticket.Response;
			if (Packet.REQUEST_RESPONSE.Equals(response.t))
			{
				// Create a Response
				if (i_ticket.SuccessCallback != null)
				{
					// Throws KeyNotFoundException when the handle has no ResponseAttribute type,
					// so every success reply needs a registered response class.
					Type responseType = m_responseMap[response.h];
					var jr = new JsonReader(response.d);
					// The cast requires each registered response type to derive from BaseResponse.
					var responseObj = (BaseResponse) jr.Read(responseType, false);
					
					i_ticket.SuccessCallback (responseObj);
				} else {
					// The Callback Not Defined. We are using the Generic handler
					GenericHandler(JsonReader.Deserialize<Dictionary<string, object>>(response.d));
				}


			}
			else if (Packet.ERROR.Equals(response.t))
			{
				// Create a RemoteException
				if (i_ticket.ExceptionCallback != null)
				{
					i_ticket.ExceptionCallback (JsonReader.Deserialize<RemoteException>(response.d));
				} else {
					// The Callback Not Defined. We are using the Generic handler
					GenericHandler(JsonReader.Deserialize<Dictionary<string, object>>(response.d));
				}

			}
			else if (Packet.RT_PACKET.Equals(response.t))
			{
				// Real-time packets go to PacketManager and never reach the ticket's callbacks.
				ManagerBase<PacketManager>.Instance().PacketReceived(response);
			}
			else
			{
				// What is this?
				Debug.LogError("[ROUTER] Unknown type received.");
			}
		}

		/**
		 * Retruns The Reuqest type from the given request handle. This method does not perform nul checks because
		 * it is expected that the caller will (what ever 'caller' means) /must/ do the null checks before calling
		 * this method.
		 */
		public Type GetRequestTypeFromHandle(string i_handle)
		{
			// Unknown handles give null instead of throwing.
			if (m_requestMap.ContainsKey(i_handle))
			{
				return m_requestMap[i_handle];
			}
			else
			{
				return null;
			}
		}

		// Default Handler if they forget
		private void GenericHandler(Dictionary<string, object> i_response)
		{
			Debug.Log ("[ROUTER] Generic Completed: " + JsonWriter.Serialize (i_response));
		}

	}
}
