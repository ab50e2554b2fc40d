/*
 * Routes incoming packets by handle. The constructor scans all loaded assemblies for types marked
 * with PacketAttribute and maps each handle to its type. PacketReceived deserializes a packet's
 * JSON payload d into the type mapped for its handle h, then calls each listener registered for h
 * in registration order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using JsonFx;
using UnityEngine;

public class PacketManager : ManagerBase<PacketManager> {
	Dictionary<string, Type> m_packetMap;
	Dictionary<string, List<Action<BasePacket>>> m_listenerMap;

	private PacketManager() {
		m_listenerMap = new Dictionary<string, List<Action<BasePacket>>>();
		m_packetMap = new Dictionary<string, Type>();
		foreach (Assembly l_assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			foreach (Type l_type in l_assembly.GetTypes()) {
				if (l_type.IsDefined(typeof(PacketAttribute), true)) {
					Attribute[] l_attrs = Attribute.GetCustomAttributes(l_type);
					foreach (Attribute l_attr in l_attrs) {
						if (l_attr is PacketAttribute) {
							// Dictionary.Add throws on a repeated handle, so two packet types that
							// share a handle make construction fail.
							m_packetMap.Add(((PacketAttribute)l_attr).GetHandle(), l_type);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The same listener can be added more than once, and it is then called once per registration.
	/// </summary>
	public void RegisterPacketListener(string i_handle, Action<BasePacket> i_listener) {
		if (m_listenerMap.ContainsKey(i_handle)) {
			m_listenerMap[i_handle].Add(i_listener);
		} else {
			m_listenerMap.Add(i_handle, new List<Action<BasePacket>>());
			m_listenerMap[i_handle].Add(i_listener);
		}
	}

	public void RemovePacketListener(string i_handle, Action<BasePacket> i_listener) {
		if (m_listenerMap.ContainsKey(i_handle)) {
			m_listenerMap[i_handle].Remove(i_listener);
		}
	}

	public void PacketReceived(Packet i_packet) {
		if (m_packetMap.ContainsKey(i_packet.h)) {
			Type l_pktType = m_packetMap[i_packet.h];
			JsonReader l_reader = new JsonReader(i_packet.d);
			BasePacket l_pkt = (BasePacket)l_reader.Read(l_pktType, false);
			receivePacket(i_packet.h, l_pkt);
		} else {
			// A packet with an unknown handle is logged and dropped; a known handle with no
			// listeners is dropped without a log in receivePacket.
			Debug.Log("Non-registered Packet Received: " + JsonWriter.Serialize(i_packet));
		}
	}

	private void receivePacket(string i_handle, BasePacket i_packet) {
		if (m_listenerMap.ContainsKey(i_handle)) {
			foreach (Action<BasePacket> l_listener in m_listenerMap[i_handle]) {
				l_listener(i_packet);
			}
		}
	}
}
