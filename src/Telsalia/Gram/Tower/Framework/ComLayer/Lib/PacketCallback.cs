using System;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	/// <summary>
	/// A request with its callbacks, as queued and as returned by Connection.Destroy.
	/// </summary>
	public class PacketCallback
	{
		public Packet Request;
		public Action<BaseResponse> Success;
		public Action<RemoteException> Exception;

		public PacketCallback(Packet i_request, Action<BaseResponse> i_success = null, Action<RemoteException> i_exception = null)
		{
			Request = i_request;
			Success = i_success;
			Exception = i_exception;
		}
	}
}
