/*
 * Shows a popup that opens the app's store page once any code sets the static update-required
 * flag. The flag is static and shared, while errorShown belongs to the instance, so Update shows
 * the popup only on the first frame that sees the flag.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;

public class UpdateManager : ManagerBase<UpdateManager> {

	private bool errorShown = false;

	private static bool UPDATEREQUIRED = false;

	private UpdateManager()
	{

	}

	public static void SetUpdateRequired()
	{
		UPDATEREQUIRED = true;
	}

	public static bool IsUpdateRequired()
	{
		return UPDATEREQUIRED;
	}
	
	private void Update()
	{
		if(UPDATEREQUIRED && !errorShown)
		{
			errorShown = true;
			PopupPanel.Instance.showWarningPanel(
				ManagerBase<LocalizationMan>.Instance().GetValue("new_version_title"),
				()=>{
					Application.OpenURL("https://play.google.com/store/apps/details?id=" + Config.APPLICATION_STORE_BUNDLEID);
				},
				ManagerBase<LocalizationMan>.Instance().GetValue("new_version_desc"),
				null
				);
		}
	}
}
