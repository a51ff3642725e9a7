/*
 * Reads the device's default Java locale through JNI and returns its country code, logging each
 * step; it returns "world" when the locale object comes back null.
 */
using UnityEngine;

public class UtilLocale {
	public static string GetCountryCode() {
		string countryCode = "world";
		using(AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale")) {
			if(cls != null) {
				using(AndroidJavaObject objLocale = cls.CallStatic<AndroidJavaObject>("getDefault")) {
					if(objLocale != null) {
						countryCode = objLocale.Call<string>("getCountry");
						Debug.Log("Android lang: " + countryCode);
					} else {
						Debug.Log("locale null");
					}
				}
			} else {
				Debug.Log("cls null");
			}
		}
		return countryCode;
	}
}
