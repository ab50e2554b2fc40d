using System;
using JsonFx;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	public class Packet
	{
		public static readonly string REQUEST = "REQUEST";
		public static readonly string REQUEST_RESPONSE = "REQUEST_RESPONSE";
		public static readonly string ERROR = "ERROR";
		public static readonly string RT_PACKET = "RT_PACKET";

		/// <summary>
		/// i is the request id, t the packet type, h the handle, d the JSON payload.
		/// </summary>
		public long i;
		public string t;
		public string h;
		public string d;

		public Packet()
		{
		}

		public Packet(BasePacket i_data)
		{
			t = i_data is BaseRequest ? REQUEST : RT_PACKET;
			h = HandleOf(i_data.GetType());
			d = JsonWriter.Serialize(i_data);
		}

		public static string HandleOf(Type i_type)
		{
			// The first matching attribute wins; a type with neither gets a null handle.
			foreach (Attribute l_attr in Attribute.GetCustomAttributes(i_type, true))
			{
				if (l_attr is RequestAttribute)
				{
					return ((RequestAttribute)l_attr).GetHandle();
				}
				if (l_attr is PacketAttribute)
				{
					return ((PacketAttribute)l_attr).GetHandle();
				}
			}
			return null;
		}
	}
}
