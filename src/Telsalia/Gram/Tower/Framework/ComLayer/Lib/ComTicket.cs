using System;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	public class ComTicket
	{
		public Packet Request;
		public Packet Response;
		public Action<BaseResponse> SuccessCallback;
		public Action<RemoteException> ExceptionCallback;

		public ComTicket(Packet i_request, Action<BaseResponse> i_success, Action<RemoteException> i_exception)
		{
			Request = i_request;
			SuccessCallback = i_success;
			ExceptionCallback = i_exception;
		}

		/// <summary>
		/// Sends at once when a live connection exists; otherwise the ticket is returned unsent.
		/// </summary>
		public static ComTicket Create(Packet i_request, Action<BaseResponse> i_success, Action<RemoteException> i_exception)
		{
			ComTicket l_ticket = new ComTicket(i_request, i_success, i_exception);
			Connection.Connection l_live = Connection.Connection.Live;
			if (l_live != null)
			{
				l_live.Send(l_ticket);
			}
			return l_ticket;
		}
	}
}
