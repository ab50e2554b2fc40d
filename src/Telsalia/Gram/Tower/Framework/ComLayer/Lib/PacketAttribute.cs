using System;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	/// <summary>
	/// Handle for payloads without RequestAttribute; read by Packet.HandleOf.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PacketAttribute : Attribute
	{
		private string m_handle;

		public PacketAttribute(string i_handle)
		{
			m_handle = i_handle;
		}

		public string GetHandle()
		{
			return m_handle;
		}
	}
}
