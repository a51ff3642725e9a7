/*
 * Asks a Java-side plugin for the device's country and language by handing it the current Unity
 * activity, then keeps lowercased copies when setCountryCode and setLanguageCode are called; the
 * country is also written into the current app user's info.
 */
using System;
using UnityEngine;

public class AndroidLocalePlugin : SingletonMonoBehaviour<AndroidLocalePlugin> {
	/// <summary>
	/// These defaults stay in use until the matching setter runs.
	/// </summary>
	string m_CountryCode = "world";
	string m_LanguageCode = "en";

	public override void Init () {
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass androidLocalePluginActivity = new AndroidJavaClass("com.zenderex.androidlocaleplugin.AndroidLocalePluginActivity");
		AndroidJavaObject instance = androidLocalePluginActivity.CallStatic<AndroidJavaObject>("instance");

		instance.Call("getCountryCode", currentActivity);
		instance.Call("getLanguageCode", currentActivity);
	}

	public void setCountryCode(string countryCode) {
		m_CountryCode = countryCode.ToLower();

		User user = AppManager.Instance.User;
		user.info.Country = m_CountryCode;
	}

	public void setLanguageCode(string languageCode) {
		m_LanguageCode = languageCode.ToLower();
	}
}
