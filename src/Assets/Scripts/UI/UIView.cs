using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 모든 화면의 기본. UIViewManager 가 쌓고 보여주고 숨긴다.
/// </summary>
public abstract class UIView : MonoBehaviour
{
    /// <summary>
    /// 아래 화면을 가리지 않는 팝업.
    /// </summary>
    public bool isTransparent = false;

    private Dictionary<string, object> m_InMessage = new Dictionary<string, object>();
    private Dictionary<string, object> m_OutMessage = new Dictionary<string, object>();

    public Dictionary<string, object> InMessage
    {
        get { return m_InMessage; }
        set { m_InMessage = value ?? new Dictionary<string, object>(); }
    }

    public Dictionary<string, object> OutMessage
    {
        get { return m_OutMessage; }
        set { m_OutMessage = value ?? new Dictionary<string, object>(); }
    }

    /// <summary>
    /// 화면이 닫힐 때 OutMessage 를 받는다.
    /// </summary>
    public Action<Dictionary<string, object>> RetCallback { get; set; }

    public virtual void InitView()
    {
    }

    public virtual void ShowViewFirst()
    {
    }

    public virtual void ShowView()
    {
        gameObject.SetActive(true);
    }

    public virtual void HideView()
    {
        gameObject.SetActive(false);
    }

    public virtual void HideTransparentView()
    {
    }

    public virtual void RemoveView()
    {
    }
}
