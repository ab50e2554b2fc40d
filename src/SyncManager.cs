/*
 * Reloads the user's data from the server, covering the screen with a message while the request
 * runs. RequestSync is ignored while a sync is pending. Success stores the user, asks Context to
 * reload its managers and loads the character home; failure shows a popup whose callback calls
 * RequestSync again.
 */
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework;
using Requests;
using Telsalia.Gram.Tower.Framework.Data;

public class SyncManager : ManagerBase<SyncManager>
{
	private bool m_syncing;

	private SyncManager()
	{
	}

	public void RequestSync()
	{
		if(!m_syncing)
		{
			m_syncing = true;
			ModularPanel.Instance.show(ManagerBase<LocalizationMan>.Instance().GetValue("syncing_message"));
			Server.Instance().Request(new SyncUserReq(), OnSyncResponse, OnException);
		    Analytics.sendEvent("sync.requested");
        }
	}

	private void OnSyncResponse(BaseResponse i_resp)
	{
		SyncUserRes res = (SyncUserRes)i_resp;
		if(res.success)
		{
			Context.Instance().Set<UserDO>(Context.USERDATA, res.user, true);
			Context.Instance().ForceManagersReload();
			ManagerBase<LoadSceneManager>.Instance().loadCharacterHome();
		}else
		{
			OnException(null);
		}
		// On failure OnException has already hidden the panel and cleared the flag, so this runs
		// only after success.
		if(m_syncing)
		{
			ModularPanel.Instance.hide();
			m_syncing = false;
		}
	}

	private void OnException(RemoteException i_exception)
	{
		PopupPanel.Instance.showWarningPanel(
			ManagerBase<LocalizationMan>.Instance().GetValue("not_sync_title"),
			()=>RequestSync(),
			ManagerBase<LocalizationMan>.Instance().GetValue("not_sync_desc"),
			null
		);
		ModularPanel.Instance.hide();
		m_syncing = false;
	}
}
