/*
 * Intro screen offering an optional Facebook login and a button to the lobby. ShowView shows the
 * login button only if the user isn't flagged as logged in, then a short coroutine registers the
 * init and login callbacks and initializes the Facebook manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIIntro : UIView
{
    public Button facebook;
    public Text gameStart;

    public override void ShowView()
    {
        gameObject.SetActive(true);

        User user = AppManager.Instance.User;
        if (user.pluginInfo.isFacebookLogin)
        {
            facebook.gameObject.SetActive(false);
        }
        else
        {
            facebook.gameObject.SetActive(true);
        }

        StartCoroutine(CoLoginFacebook());
    }

    /// <summary>
    /// Waits 0.1 s before touching FacebookManager; the callbacks are set before Init so they can
    /// receive its result.
    /// </summary>
    IEnumerator CoLoginFacebook()
    {
        yield return new WaitForSeconds(0.1f);

        FacebookManager.Instance.OnInit = OnInit;
        FacebookManager.Instance.OnLoginIn = OnLoginIn;
        FacebookManager.Instance.Init();

        yield return null;
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void OnFacebookLogin()
    {
        UIViewManager.Instance.ShowLoading();
        FacebookManager.Instance.OnLoginIn = OnLoginIn;
        FacebookManager.Instance.Login();
    }

    public void OnGameStartClick()
    {
        AppManager.Instance.GotoLobby();
    }

    /// <summary>
    /// Unregisters itself first, so later inits don't reach this view.
    /// </summary>
    void OnInit(bool success)
    {
        User user = AppManager.Instance.User;
        FacebookManager.Instance.OnInit = null;
        if (success)
        {

            if (user.pluginInfo.isFacebookLogin == false)
            {
                facebook.gameObject.SetActive(true);
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Only the first successful login sets the flag, saves and goes to the lobby; if the flag was
    /// already set, success does nothing here.
    /// </summary>
    void OnLoginIn(bool success)
    {
        FacebookManager.Instance.OnLoginIn = null;

        if (success)
        {
            User user = AppManager.Instance.User;
            if (user.pluginInfo.isFacebookLogin == false)
            {
                user.pluginInfo.isFacebookLogin = true;

                AppManager.Instance.SaveLocalData();
                AppManager.Instance.GotoLobby();
            }
        }
    }
}
