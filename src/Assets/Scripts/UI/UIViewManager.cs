/*
 * Registers every UIView under this object and keeps a list-based stack of them whose last entry
 * is the front view. PushView and SetFront bring a view to the top and hide the previous front,
 * while RemoveView and BackView pop one and reshow the view below. Init must run first, since
 * views are registered only there, and each view appears in the stack at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 화면 스택과 공용 UI (Top, Bottom, Common) 관리.
/// </summary>
public class UIViewManager : SingletonMonoBehaviour<UIViewManager>
{
    [SerializeField] UITop m_Top = null;
    [SerializeField] UIBottom m_Bottom = null;
    [SerializeField] UICommon m_Common = null;
    [SerializeField] GameObject m_Loading = null;
    [SerializeField] GameObject m_Indicator = null;

    public Action OnFrontViewChanged;

    List<UIView> m_Views = new List<UIView>();
    List<UIView> m_Stack = new List<UIView>();
    bool m_IsInit = false;

    public UITop Top { get { return m_Top; } }
    public UIBottom Bottom { get { return m_Bottom; } }
    public UICommon Common { get { return m_Common; } }

    public override void Init()
    {
        // Guarded so a second Init doesn't register every view twice.
        if (m_IsInit == true)
            return;

        m_IsInit = true;
        // true includes inactive children; each view is initialised, then hidden.
        m_Views.AddRange(GetComponentsInChildren<UIView>(true));

        for (int i = 0; i < m_Views.Count; i++)
        {
            m_Views[i].InitView();
            m_Views[i].gameObject.SetActive(false);
        }

        m_Loading.SetActive(false);
        m_Indicator.SetActive(false);
    }

    public UIView GetRegistered(Type type)
    {
        return m_Views.Find(x => x.GetType() == type);
    }

    public UIView Find(Type type)
    {
        return m_Stack.Find(x => x.GetType() == type);
    }

    public UIView GetFrontView()
    {
        return m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1] : null;
    }

    public int GetCount()
    {
        return m_Stack.Count;
    }

    public UIView PushView(Type type, Dictionary<string, object> inMessage = null, Action<Dictionary<string, object>> onClose = null)
    {
        UIView view = GetRegistered(type);
        if (view == null)
        {
            Debug.LogError("not registered view " + type);
            return null;
        }

        // If the view was already stacked it is lifted out first, so GetFrontView then sees the
        // view that was below it.
        m_Stack.Remove(view);

        UIView front = GetFrontView();
        if (front != null)
        {
            // A transparent view leaves the one beneath on screen, so it gets HideTransparentView
            // instead of HideView.
            if (view.isTransparent == true)
                front.HideTransparentView();
            else
                front.HideView();
        }

        // Null messages become empty dictionaries through UIView's setters, and OutMessage is
        // reset so a reused view doesn't report a previous result.
        view.InMessage = inMessage;
        view.OutMessage = null;
        view.RetCallback = onClose;

        m_Stack.Add(view);
        view.transform.SetAsLastSibling();
        // ShowViewFirst runs on every push, before ShowView; SetFront and reshowing after a pop
        // call only ShowView.
        view.ShowViewFirst();
        view.ShowView();

        if (OnFrontViewChanged != null)
            OnFrontViewChanged();

        return view;
    }

    public void RemoveView(UIView view)
    {
        int index = m_Stack.IndexOf(view);
        if (index < 0)
            return;

        // Only popping the front view reshows the one below; removing from the middle leaves the
        // front as it is.
        bool isFront = index == m_Stack.Count - 1;
        m_Stack.RemoveAt(index);
        UIView below = GetFrontView();

        view.HideView();
        view.RemoveView();

        if (isFront == true && below != null)
        {
            below.ShowView();

            if (OnFrontViewChanged != null)
                OnFrontViewChanged();
        }

        // The callback is cleared before running, so it fires once even if it reopens or removes
        // the view; it receives the view's OutMessage.
        var callback = view.RetCallback;
        view.RetCallback = null;
        if (callback != null)
            callback(view.OutMessage);
    }

    /// <summary>
    /// Pops top to bottom without reshowing anything or raising OnFrontViewChanged, and drops every
    /// RetCallback uncalled.
    /// </summary>
    public void RemoveAll()
    {
        while (m_Stack.Count > 0)
        {
            UIView view = m_Stack[m_Stack.Count - 1];
            m_Stack.RemoveAt(m_Stack.Count - 1);

            view.HideView();
            view.RemoveView();
            view.RetCallback = null;
        }
    }

    public void BackView()
    {
        UIView front = GetFrontView();
        if (front != null)
            RemoveView(front);
    }

    public void SetFront(UIView view)
    {
        // Only a stacked view can be raised; its messages and callback are kept and ShowViewFirst
        // isn't called.
        if (m_Stack.Remove(view) == false)
            return;

        UIView front = GetFrontView();
        if (front != null && view.isTransparent == false)
            front.HideView();

        m_Stack.Add(view);
        view.transform.SetAsLastSibling();
        view.ShowView();

        if (OnFrontViewChanged != null)
            OnFrontViewChanged();
    }

    public void UpdateActiveViewAll()
    {
        for (int i = 0; i < m_Stack.Count; i++)
        {
            if (m_Stack[i].gameObject.activeSelf == true)
                m_Stack[i].ShowView();
        }
    }

    public void ShowMessageBox(string title, string msg, Action ok)
    {
        var box = PushView(typeof(UIMessageBox)) as UIMessageBox;
        box.Create(title, msg, ok);
    }

    public void ShowMessageBox(string title, string msg, Action ok, Action cancel)
    {
        var box = PushView(typeof(UIMessageBox)) as UIMessageBox;
        box.Create(title, msg, ok, cancel);
    }

    public void ShowGoldMessageBox(Action ok, Action cancel)
    {
        var box = PushView(typeof(UIMessageBox)) as UIMessageBox;
        box.CreateBuyGold(ok, cancel);
    }

    public void ShowLoading()
    {
        m_Loading.SetActive(true);
    }

    public void StopLoading()
    {
        m_Loading.SetActive(false);
    }

    public void ShowIndicator()
    {
        m_Indicator.SetActive(true);
    }

    public void StopIndicator()
    {
        m_Indicator.SetActive(false);
    }
}
