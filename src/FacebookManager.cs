using System;
using UnityEngine;

public class FacebookManager {

	public static readonly FacebookManager Instance = new FacebookManager();

	public void InitFB(bool i_login) {
		// Login is started from the init callback, so it runs only once init has completed.
		FB.Init(() => {
			if (i_login) {
				FB.Login("public_profile,user_friends", onLogin);
			}
		});
	}

	public void GetUserPicture(string i_fbId, Action<Texture> i_callback) {
		i_callback(FB.GetPicture(i_fbId));
	}

	void onLogin(FBResult i_result) {
		// On error nothing is passed to SocialManager.
		if (i_result.Error != null) {
			Debug.LogError("Facebook login error: " + i_result.Error);
			PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("fb_login_error_title"), null, LocalizationMan.Instance().GetValue("fb_login_error_desc"), null);
			return;
		}
		SocialManager.Instance().SetFacebook(FB.UserId, FB.Friends);
	}
}
