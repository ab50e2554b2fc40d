/*
 * Keeps the player's social state: their Facebook id and a map of friend summaries keyed by user
 * id, mirrored into Context so it can be restored after a context reset. Friend data arrives from
 * friend-list responses, Facebook update responses and pushed social packets. Each path rebuilds
 * or patches the map, writes it back through updateCtx and refreshes the social panel if it is
 * shown. When the server reports that a linked id belongs to an existing account, the player can
 * switch to that account or relink with force.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.ComLayer;
using System.Collections.Generic;
using System;
using Requests;
using Telsalia.Gram.Tower.Framework.Data;

public class SocialManager : ManagerBase<SocialManager>
{
    [PacketAttribute("social")]
	public class Social : BasePacket
	{
		public string userId;
		public int isOnline;

		public Social()
		{
		}
	}

	private string m_fbid;
	private Dictionary<string, UserSummary> m_friendSummaries;

	/// <summary>
	/// Inputs of the last link attempt, kept so that declining the migration can resend the same
	/// link with force set.
	/// </summary>
	private string m_lastFb;
	private List<string> m_lastFriends;

	private SocialManager()
	{
		// Re-reading on a context reset keeps the cached id and friends in step with the replaced
		// user data.
		Context.Instance().RegisterManagerReset(loadFromCtx);
		PacketManager.Instance().RegisterPacketListener("social", onSocialPacketReceived);
	}

	void Start()
	{
		loadFromCtx();
		// A stored non-empty id makes the Facebook manager start with true; otherwise it starts
		// with false.
		if(m_fbid != null && !m_fbid.Equals(string.Empty))
		{
			FacebookManager.Instance.InitFB(true);
		}else
		{
			FacebookManager.Instance.InitFB(false);
		}
        updateFriendList();
	}

	public void SetFacebook(string i_fbid, List<string> i_friendFbIds, bool i_force = false)
	{
		// Nothing is sent during the tutorial or without an id; a null friend list is sent as an
		// empty one.
		if(TutorialManager.inTutorial == false && i_fbid != null && !i_fbid.Equals(string.Empty))
		{
			if(i_friendFbIds == null)
				i_friendFbIds = new List<string>();

			FacebookUpdateReq req = new FacebookUpdateReq();
			req.fbId = i_fbid;
			m_lastFb = i_fbid;
			req.friends = i_friendFbIds;
			m_lastFriends = i_friendFbIds;
			req.force = i_force;

			Server.Instance().Request(req, OnFacebookUpdateResponse, OnException);
		}
	}

	public List<UserSummary> GetFriends()
	{
		List<UserSummary> l_result = new List<UserSummary>();
		// Returns a new list, so callers can change it without touching the map.
		foreach(UserSummary sum in m_friendSummaries.Values)
		{
			l_result.Add(sum);
		}
		return l_result;
	}

	public UserSummary GetFriend(string i_userId)
	{
		if(m_friendSummaries.ContainsKey(i_userId))
		{
			return m_friendSummaries[i_userId];
		}else
		{
			return null;
		}
	}

	/// <summary>
	/// A packet for a known friend only updates that friend's online flag; an unknown user id means
	/// the cached list is stale, so the whole list is fetched again.
	/// </summary>
	private void onSocialPacketReceived(BasePacket i_packet)
	{
		Social social = (Social)i_packet;

		if(m_friendSummaries.ContainsKey(social.userId))
		{
            m_friendSummaries[social.userId].isOnline = social.isOnline;
			updateCtx();
		}else
		{
			updateFriendList();
		}
		refreshPanel();
	}

    private void updateFriendList()
    {
        Server.Instance().Request(new GetFriendListReq(), OnFriendListUpdate, OnException);
    }

	private void OnFacebookUpdateResponse(BaseResponse i_response)
	{
		FacebookUpdateRes res = (FacebookUpdateRes)i_response;
		// A non-null existingUser means the id already belongs to another account: yes migrates to
		// it, no resends the same link with force set.
		if(res.existingUser != null)
		{
			PopupPanel.Instance.showYesNoPanel(
				ManagerBase<LocalizationMan>.Instance().GetValue("old_user_found_title"),
				()=>{
					migrateUser(res.existingUser);
					Analytics.sendEvent("user.migrate");
				},
				()=>{
					SetFacebook(m_lastFb, m_lastFriends, true);
				},
				ManagerBase<LocalizationMan>.Instance().GetValue("old_user_found_desc", res.existingUser.name),
				ManagerBase<LocalizationMan>.Instance().GetValue("old_user_found_yes_btn"),
				ManagerBase<LocalizationMan>.Instance().GetValue("old_user_found_no_btn")
				);
		}else
		{
			m_fbid = res.fbId;
			setFriends(res.friends);
			updateCtx();
			Dictionary<string, System.Object> l_args = new Dictionary<string, System.Object>();
			l_args.Add("facebook", m_fbid);
			Analytics.sendEvent(Analytics.USER, l_args);
		}
	}

	private void OnFriendListUpdate(BaseResponse i_response)
	{
		GetFriendListRes res = (GetFriendListRes)i_response;
		setFriends(res.friends);
		updateCtx();
	}

	private void migrateUser(UserSummary oldUser)
	{
		// Switching the stored user id and dropping the cached user data makes the sync started
		// from the popup load the old account.
		Context.Instance().Set(Context.USERID, oldUser.userId, true);
		Context.Instance().Remove(Context.USERDATA);
		PopupPanel.Instance.showWarningPanel(
			ManagerBase<LocalizationMan>.Instance().GetValue("migrate_title"),
			()=>{
				ManagerBase<SyncManager>.Instance().RequestSync();
				ManagerBase<LoadSceneManager>.Instance().loadCharacterHome();
			},
			ManagerBase<LocalizationMan>.Instance().GetValue("migrate_desc"),
			null
			);
	}

	private void OnException(RemoteException i_exception)
	{
		PopupPanel.Instance.showWarningPanel(
			ManagerBase<LocalizationMan>.Instance().GetValue("social_error_title"),
			()=>ManagerBase<SyncManager>.Instance().RequestSync(),
			ManagerBase<LocalizationMan>.Instance().GetValue("social_error_desc"),
			null
			);		
		Debug.LogError("There was an error processing your request: " + i_exception);
	}

	private void loadFromCtx()
	{
		Telsalia.Gram.Tower.Framework.Data.UserDO user = Context.Instance().Get<Telsalia.Gram.Tower.Framework.Data.UserDO>(Context.USERDATA);
		m_fbid = user.m_profile.m_fbid;
		m_friendSummaries = new Dictionary<string, UserSummary>();

		SummaryWrapper wrapper = Context.Instance().Get<SummaryWrapper>(Context.FRIENDS);
		if(wrapper != null)
		{
			setFriends(wrapper.summaries);
		}
	}


	/// <summary>
	/// Rebuilds the map from scratch; Dictionary.Add throws if two summaries share a userId.
	/// </summary>
	private void setFriends(List<UserSummary> i_summaries)
	{
		m_friendSummaries = new Dictionary<string, UserSummary>();
		foreach(UserSummary s in i_summaries)
		{
			m_friendSummaries.Add(s.userId, s);
		}
		refreshPanel();
	}

	/// <summary>
	/// Writes the current id and friend map back into Context so a later loadFromCtx restores them.
	/// </summary>
	private void updateCtx()
	{
		Telsalia.Gram.Tower.Framework.Data.UserDO user = Context.Instance().Get<Telsalia.Gram.Tower.Framework.Data.UserDO>(Context.USERDATA);
		user.m_profile.m_fbid = m_fbid;
		Context.Instance().Set<UserDO>(Context.USERDATA, user, false);

		SummaryWrapper wrapper = new SummaryWrapper();
		wrapper.summaries = new List<UserSummary>();
		foreach(UserSummary s in m_friendSummaries.Values)
		{
			wrapper.summaries.Add(s);
		}
		Context.Instance().Set<SummaryWrapper>(Context.FRIENDS, wrapper, false);
	}

	private void refreshPanel()
	{
		// Redraws the friend list only while the social panel is active.
		if(SocialPanel.Instance.gameObject.activeSelf)
		{
			SocialPanel.Instance.setFriendsList();
		}
	}



}
