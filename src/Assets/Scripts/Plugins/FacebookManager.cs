/*
 * Wraps the Facebook SDK for start-up, login and fetching the player's name and profile picture,
 * and reports each stage to subscribers through the OnInit, OnLoginIn and OnUserInfo actions. Init
 * must finish before Login is useful. A successful login, whether new or existing, reports
 * OnLoginIn(true) and then sends a Graph request. UserInfoCallback parses the answer into one
 * shared UserInfo object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class FacebookManager : SingletonMonoBehaviour<FacebookManager> {
	public Action<bool> OnInit;
	public Action<bool> OnLoginIn;
	public Action<bool, UserInfo> OnUserInfo;

	/// <summary>
	/// This flag gates every log call in this class; while it is false, failures show up only
	/// through the actions.
	/// </summary>
	bool m_IsDebug = false;

	public class UserInfo {
		public string name { get; set; }
		public string image { get; set; }
	}
	/// <summary>
	/// One instance is reused for every response, so a reply missing name or picture leaves the
	/// previous value in place, and subscribers receive this same object each time.
	/// </summary>
	UserInfo m_UserInfo = new UserInfo();

	public override void Init() {
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	private void InitCallback() {
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();
			// Continue with Facebook SDK
			if(OnInit != null) OnInit(true);
		} else {
			if(OnInit != null) OnInit(false);
			if(m_IsDebug) Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
		} else {
		}
	}

	public void Login() {
		if (!FB.IsLoggedIn) {
			var perms = new List<string>(){"public_profile"};
			FB.LogInWithReadPermissions(perms, AuthCallback);
		} else {
			if(OnLoginIn != null) OnLoginIn(true);
			// The user is already logged in, so the login dialog is skipped and the profile
			// request goes out at once.
			FB.API("me?fields=name,picture.width(100).height(100)", HttpMethod.GET, UserInfoCallback);
		}
	}

	private void AuthCallback(ILoginResult result) {
		if (FB.IsLoggedIn) {
			if (OnLoginIn != null) OnLoginIn(true);
			FB.API("me?fields=name,picture.width(100).height(100)", HttpMethod.GET, UserInfoCallback);
		} else {
			if(OnLoginIn != null) OnLoginIn(false);
			if(m_IsDebug) Debug.Log("facebook: User cancelled login");
		}
	}

	private void UserInfoCallback(IResult result) {
		if (result == null) {
			if(m_IsDebug) Debug.Log("facebook: null");
			// A null result returns without invoking OnUserInfo, so subscribers get no answer in
			// this case.
			return;
		}
		if (!String.IsNullOrEmpty(result.Error)) {
			if(OnUserInfo != null) OnUserInfo(false, null);
			if(m_IsDebug) Debug.Log("facebook: Error Response:\n" + result.Error);
		} else if (result.Cancelled) {
			if(OnUserInfo != null) OnUserInfo(false, null);
			if(m_IsDebug) Debug.Log("facebook: Cancelled Response:\n" + result.RawResult);
		} else if (!String.IsNullOrEmpty(result.RawResult)) {
			if(m_IsDebug) Debug.Log("facebook: Success Response:\n" + result.RawResult);

			try {
				// The expected shape is {"name": ..., "picture": {"data": {"url": ...}}}; each
				// level is checked before descending, and any parse error falls to the catch,
				// which reports failure.
				Dictionary<string, JToken> objects = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(result.RawResult);
				if(objects.ContainsKey("name")) {
					m_UserInfo.name = (string)objects["name"];
				}
				if(objects.ContainsKey("picture")) {
					Dictionary<string, JToken> pictures = objects["picture"].ToObject<Dictionary<string, JToken>>();
					if(pictures.ContainsKey("data")) {
						Dictionary<string, JToken> datas = pictures["data"].ToObject<Dictionary<string, JToken>>();
						if(datas.ContainsKey("url")) {
							m_UserInfo.image = (string)datas["url"];
						}
					}
				}
				if(OnUserInfo != null) OnUserInfo(true, m_UserInfo);
			} catch(Exception) {
				if(OnUserInfo != null) OnUserInfo(false, null);
			}
		} else {
			if(OnUserInfo != null) OnUserInfo(false, null);
			if(m_IsDebug) Debug.Log("facebook: Empty Response\n");
		}
	}
}
