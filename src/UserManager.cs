/*
 * Caches the current user record from Context and applies profile changes: craft and disenchant
 * counters, XP, character and name. Counters and XP change the cached profile and are copied
 * straight back into Context by updateUser. Name and character go through server requests whose
 * responses store the server's value. An InvalidName error reopens the name popup, while any other
 * error offers a sync.
 */
using UnityEngine;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Requests;

public class UserManager : ManagerBase<UserManager> {

	/// <summary>
	/// Left at the default 0, distinct from KNIGHT (1) and WITCH (2).
	/// </summary>
	public static readonly int NOTSELECTED;

	public static readonly int KNIGHT = 1;
	public static readonly int WITCH = 2;

	private UserDO m_user;
	
	private UserManager()
	{
		// Registering a reset handler keeps m_user pointing at the record Context currently holds.
		Context.Instance().RegisterManagerReset(loadFromCtx);
		loadFromCtx();
	}

	public void CardCrafted()
	{
		m_user.m_profile.m_gameRecord.m_enchanted++;
		updateUser();
		// The event fires only when the count reaches exactly 2, so on the second craft and never
		// after; a failure is only logged.
		if(m_user.m_profile.m_gameRecord.m_enchanted == 2)
		{
			try{
				Adjust.trackEvent("YOUR_ADJUST_EVENT_TOKEN");
			}catch(System.Exception e)
			{
				Debug.LogError("AdJust failed to track event.");
			}
		}
	}

	public void CardDisenchanted()
	{
		m_user.m_profile.m_gameRecord.m_disenchanted++;
		updateUser();
	}

	public void RequestName()
	{
		// Opens the name popup only when the name is null or whitespace.
		if(m_user.m_profile.m_name == null || m_user.m_profile.m_name.Trim().Equals(string.Empty))
		{
			showNamePickPanel();
		}
	}

	public bool IsNameOk()
	{
		return m_user != null && m_user.m_profile != null && m_user.m_profile.m_name != null && !m_user.m_profile.m_name.Trim().Equals(string.Empty);
	}

	public void SetCharacter(int i_char)
	{
		// The choice is applied locally before the server replies; the response then overwrites it
		// with the server's value.
		m_user.m_profile.m_character = i_char;
		CharPickReq req = new CharPickReq();
		req.chr = i_char;
		Server.Instance().Request(req, OnCharPickResponse, OnException);
		Dictionary<string, System.Object> l_eventArgs = new Dictionary<string, System.Object>();
		l_eventArgs.Add("char", i_char);
		Analytics.sendEvent("user.character", l_eventArgs);
	}

	public int GetCharacter()
	{
		return m_user.m_profile.m_character;
	}

	public string GetUserId()
	{
		return m_user.m_id;
	}

	public ProfileDO GetProfile()
	{
		return m_user.m_profile;
	}

	public void AddXp(int i_xp)
	{
		m_user.m_profile.m_xp += i_xp;
		updateUser();
	}

    public void SetName(string i_name)
    {
        // Length is counted on the untrimmed string: "ab" fails, while "  ab" has length 4 and
        // passes.
        if (i_name != null && !i_name.Trim().Equals(string.Empty) && i_name.Length >= 3 && i_name.Length <= 13)
        {
            setName(i_name);
            Analytics.sendEvent("user.nameset");
        }
        else
        {
            // The warning's callback reopens the name popup so the player can retry.
            PopupPanel.Instance.showWarningPanel(
                ManagerBase<LocalizationMan>.Instance().GetValue("invalid_name_title"),
                () => showNamePickPanel(),
                ManagerBase<LocalizationMan>.Instance().GetValue("invalid_name_char_count_desc"),
                ManagerBase<LocalizationMan>.Instance().GetValue("invalid_name_btn")
                );
        }
    }

    public int GetUserLevel()
    {
        return DataManager.GetLevelForXP(m_user.m_profile.m_xp);
    }

	private void setName(string i_name)
	{
		SetNameReq req = new SetNameReq();
		req.name = i_name;
		Server.Instance().Request(req, OnSetNameResponse, OnException);
	}

	public void OnSetNameResponse(BaseResponse i_response)
	{
		SetNameRes res = (SetNameRes)i_response;
		m_user.m_profile.m_name = res.name;
		updateUser();
	}

	public void OnCharPickResponse(BaseResponse i_response)
	{
		CharPickRes res = (CharPickRes)i_response;
		m_user.m_profile.m_character = res.chr;
		updateUser();
	}

	private void showNamePickPanel()
	{
	    PopupPanel.Instance.showInputPanel(
	        ManagerBase<LocalizationMan>.Instance().GetValue("choose_name_title"),
	        SetName,
	        ManagerBase<LocalizationMan>.Instance().GetValue("choose_name_desc"),
	        ManagerBase<LocalizationMan>.Instance().GetValue("choose_name_btn")
	    );
	}

	/// <summary>
	/// Copies only the profile into the stored record, leaving the record's other fields as they
	/// are in Context.
	/// </summary>
	private void updateUser()
	{
		UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
		user.m_profile = m_user.m_profile;
		Context.Instance().Set<UserDO>(Context.USERDATA, user, false);
	}

	private void loadFromCtx()
	{
		m_user = Context.Instance().Get<UserDO>(Context.USERDATA);
	}

	private void OnException(RemoteException i_exception)
	{
		// A server rootCause of InvalidName reopens the name popup; any other error offers a sync
		// and is logged.
		if(i_exception.rootCause == "InvalidName")
		{
			PopupPanel.Instance.showWarningPanel(
				ManagerBase<LocalizationMan>.Instance().GetValue("invalid_name_title"),
				()=>showNamePickPanel(),
				ManagerBase<LocalizationMan>.Instance().GetValue("invalid_name_name_exists_desc"),
				ManagerBase<LocalizationMan>.Instance().GetValue("invalid_name_btn")
			);
		}else
		{
			PopupPanel.Instance.showWarningPanel(
				ManagerBase<LocalizationMan>.Instance().GetValue("user_error_title"),
				()=>ManagerBase<SyncManager>.Instance().RequestSync(),
				ManagerBase<LocalizationMan>.Instance().GetValue("user_error_desc"),
				null
			);
			Debug.LogError("There was an error processing your request: " + i_exception);
		}
	}

	
}
