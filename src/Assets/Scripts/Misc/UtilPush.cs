/*
 * Keeps scheduled local notifications only in a static list; SendLocalPush appends one due at now
 * plus delay and logs it. Init sets the started-by-push flag when any entry is already due and
 * then drops every due entry, so IsAppStartByPush reflects the moment Init ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 로컬 푸시. 예약된 알림을 보관한다.
/// </summary>
public static class UtilPush
{
    public class LocalPush
    {
        public string title;
        public string message;
        public DateTime time;
    }

    static List<LocalPush> s_Pushes = new List<LocalPush>();
    static bool s_IsStartByPush = false;

    public static void Init()
    {
        s_IsStartByPush = s_Pushes.Exists(x => x.time <= DateTime.Now);
        s_Pushes.RemoveAll(x => x.time <= DateTime.Now);
    }

    public static bool IsAppStartByPush()
    {
        return s_IsStartByPush;
    }

    public static void CancelAllLocalPush()
    {
        s_Pushes.Clear();
    }

    public static void SendLocalPush(string title, string message, TimeSpan delay)
    {
        s_Pushes.Add(new LocalPush { title = title, message = message, time = DateTime.Now + delay });
        Debug.Log("local push " + title + " : " + message + " in " + delay);
    }
}
