using System;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;

namespace Telsalia.Gram.Tower.Framework.LocalBackend
{
	/// <summary>
	/// Answers the offline-enabled requests at once from the stored user; the managers apply the
	/// answer. The server later gets the queued copy, whose answer goes to the historical handlers.
	/// </summary>
	public class LocalBackend
	{
		public void HistoricalHandler(BaseResponse i_response)
		{
		}

		public void HistoricalExceptionHandler(RemoteException i_exception)
		{
			ManagerBase<SyncManager>.Instance().RequestSync();
		}

		public void Process(BaseRequest i_request, Action<BaseResponse> i_success, Action<RemoteException> i_exception)
		{
			BaseResponse l_response;
			try
			{
				UserDO l_user = Context.Instance().Get<UserDO>(Context.USERDATA);
				l_response = Rules.Answer(l_user, Context.Instance().Get<List<CardData>>(Context.CARDDATA), i_request);
			}
			catch (RuleException l_refusal)
			{
				if (i_exception != null)
				{
					i_exception(l_refusal.Remote);
				}
				return;
			}
			if (i_success != null)
			{
				i_success(l_response);
			}
		}
	}
}
