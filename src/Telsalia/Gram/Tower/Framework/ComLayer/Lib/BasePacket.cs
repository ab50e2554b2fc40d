namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	/// <summary>
	/// Root of all payloads; Packet types any non-request subclass as RT_PACKET.
	/// </summary>
	public class BasePacket
	{
	}
}
