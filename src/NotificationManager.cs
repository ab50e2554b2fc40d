/*
 * On Start, if the unlock time of the "GREEK" floor is still in the future, that time is passed to
 * SetFloorUnlock; SetSeasonReset is then called. The scheduling methods look up a localized task
 * name from the type key. A helper converts epoch milliseconds to local time.
 */
using System;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Tools;
using UnityEngine;

public class NotificationManager : ManagerBase<NotificationManager> {

	NotificationManager() {
	}
	
	void Start() {
		if (Telsalia.Gram.Tower.Framework.Tools.Time.CurrentTimeInMillis() < CraftManager.Instance().GetFloorUnlockTime("GREEK")) {
			SetFloorUnlock("GREEK", CraftManager.Instance().GetFloorUnlockTime("GREEK"));
		}

		SetSeasonReset();
	}

	public void SetCardCraft(string i_type, long i_time) {
		CancelCardCraft(i_type);

		string taskName = LocalizationMan.Instance().GetValue("type_" + i_type.ToLower());
	}

	public void CancelCardCraft(string i_type) {
		string taskName = LocalizationMan.Instance().GetValue("type_" + i_type.ToLower());
	}
	
	public void SetFloorUnlock(string i_type, long i_time) {
		string taskName = LocalizationMan.Instance().GetValue("type_" + i_type.ToLower());
	}

	public void SetSeasonReset() {
		CancelSeasonReset();
	}

	void CancelSeasonReset() {
	}

	/// <summary>
	/// Despite the parameter name, the value is read as milliseconds since the Unix epoch in UTC,
	/// e.g. 86400000 gives one day after the epoch, in local time.
	/// </summary>
	static DateTime unixTimeStampToDateTime( double unixTimeStamp )
	{
		System.DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
		dtDateTime = dtDateTime.AddMilliseconds( unixTimeStamp ).ToLocalTime();
		return dtDateTime;
	}
}
