using Telsalia.Gram.Tower.Framework;
using UnityEngine;

/// <summary>
/// A row per friend with the challenge button, and the Facebook connect button while not logged in.
/// </summary>
public class SocialPanel : UIPanel<SocialPanel> {

	UIButton m_connect;

	protected override void Build() {
		AddLabel("Title", Text("social_title"));
		m_connect = AddButton("ConnectButton", Text("social_connect_btn"), connect);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show() {
		setFriendsList();
		Open();
	}

	public void setFriendsList() {
		// Refreshed on every Show: the connect button is visible only while not logged in to
		// Facebook.
		NGUITools.SetActive(m_connect.gameObject, !FB.IsLoggedIn);
		// Old rows go first, so repeated calls don't duplicate friends.
		ClearRows();
		foreach (UserSummary l_friend in SocialManager.Instance().GetFriends()) {
			GameObject l_row = AddRow("Friend " + l_friend.name);
			FacebookFriendItem l_item = l_row.AddComponent<FacebookFriendItem>();
			l_item.userName = AddLabel(l_row, "Name", l_friend.name);
			l_item.picture = l_row.AddComponent<UITexture>();
			// Caption starts empty; setButton below receives the friend's online flag.
			l_item.button = AddButton(l_row, "Challenge " + l_friend.name, "", null);
			l_item.buttonLbl = l_item.button.GetComponent<UILabel>();
			l_item.fbID = l_friend.fbId;
			l_item.uID = l_friend.userId;
			l_item.setCallback(MultiplayerManager.Instance().challenge);
			l_item.setButton(l_friend.isOnline);
			l_item.SetPicture(l_friend.fbId);
		}
	}

	void connect() {
		FacebookManager.Instance.InitFB(true);
	}
}
