/*
 * Holds the player's serializable profile with defaults for a new guest, and reports gold and
 * level to analytics whenever their setters run.
 */
using UnityEngine;
using System;

[Serializable]
public class UserInfo
{
    // 골드
    private long m_Gold = 0;
    private long m_Exp = 0;

    private int m_Level = 1;
    private string m_UserName = "Guest";
    private string m_Image = string.Empty;
    private string m_Country = "world";

    public long Gold
    {
        get { return m_Gold; }
        set {
            // A negative value is ignored, but the unchanged gold is still reported to analytics.
            if (value >= 0)
            {
                m_Gold = value;
            }
                
            UtilAnalytics.UserPropertyGold(m_Gold);
        }
    }
    public int Level
    {
        get { return m_Level; }
        set
        {
            m_Level = value;
            UtilAnalytics.UserPropertyLevel(m_Level);
        }
            
    }
    public long Exp
    {
        get { return m_Exp; }
        set { m_Exp = value; }
    }
    public string UserName
    {
        get { return m_UserName; }
        set { m_UserName = value; }
    }
    public string Image
    {
        get { return m_Image; }
        set { m_Image = value; }
    }
    public string Country
    {
        get { return m_Country; }
        // Lowercased on set, so "US" is stored as "us"; a null value throws.
        set { m_Country = value.ToLower(); }
    }
}
