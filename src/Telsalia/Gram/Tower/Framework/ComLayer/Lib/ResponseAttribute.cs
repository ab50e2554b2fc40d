using System;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	/// <summary>
	/// Names a reply handle, e.g. login; Packet.HandleOf does not read it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ResponseAttribute : Attribute
	{
		private string m_handle;

		public ResponseAttribute(string i_handle)
		{
			m_handle = i_handle;
		}

		public string GetHandle()
		{
			return m_handle;
		}
	}
}
