// Stand-in for the Facebook SDK sign-in: logs in as the account in the FB_USER setting with the friends listed in
// FB_FRIENDS (comma list); without FB_USER the login is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FBResult {
	public string Error;
}

public static class FB {
	public static bool IsLoggedIn;
	public static string UserId;
	public static List<string> Friends = new List<string>();

	public static void Init(Action i_onInitComplete) {
		if (i_onInitComplete != null) i_onInitComplete();
	}

	public static void Login(string i_scope, Action<FBResult> i_callback) {
		string l_user = Environment.GetEnvironmentVariable("FB_USER");
		FBResult l_result = new FBResult();
		if (string.IsNullOrEmpty(l_user)) {
			l_result.Error = "login refused";
		} else {
			IsLoggedIn = true;
			UserId = l_user;
			Friends = (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "").Split(',').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
		}
		if (i_callback != null) i_callback(l_result);
	}

	public static Texture GetPicture(string i_fbId) {
		return new Texture { name = "picture " + i_fbId };
	}
}
