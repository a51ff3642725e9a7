/*
 * Runs the main lobby screen. ShowView compares the user's level with table limits to show or hide
 * lock overlays for the multiplayer, 100-pin and event-day buttons, and picks layouts from package
 * ownership and Facebook login. Click handlers either push other views through UIViewManager,
 * start a game through AppManager, or gate entry behind a cooldown that can be skipped by watching
 * a rewarded video; the 100-pin and roulette handlers share that pattern. Update refreshes the
 * 100-pin countdown every frame, and buying the start package grants its items and records
 * ownership so later ShowView calls hide its button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UILobby : UIView
{
    public GameObject multiLockRoot;
    public Text multiLock;
    public GameObject pin100LeftTimeRoot;
    public GameObject pin100LeftTimeAdsRoot;
    public Text pin100LeftTime;
    public GameObject pin100LockRoot;
    public Text pin100Lock;
    public DG.Tweening.DOTweenAnimation sideMenuAnim;
    public UINativeAds nativeAds;
    public GameObject startPackage;

    public GameObject bgBig;
    public GameObject bgSmall;

    public GameObject facebookButton;

    public GameObject eventDayMultiButton;

    public List<GameObject> aosButtons;

    /// <summary>
    /// Tracks whether the side menu is open; it starts true, so the first toggle plays the tween
    /// forward to close it.
    /// </summary>
    private bool m_SideMenuOn = true;



    public override void ShowView()
    {
        gameObject.SetActive(true);

        UIViewManager.Instance.Top.gameObject.SetActive(true);

        User user = AppManager.Instance.User;



        EventPin100 eventPin100 = AppManager.Instance.User.eventPin100;
        // The level limit comes from the user's eventPin100 data; the same check blocks entry in
        // On100PinClick.
        if (user.info.Level < eventPin100.GetLimitLevel())
        {
            pin100LockRoot.SetActive(true);
            pin100Lock.text = "Lv " + eventPin100.GetLimitLevel().ToString();
        }
        else
        {
            pin100LockRoot.SetActive(false);
        }

        // Only the first multiplayer table row sets the lock; if it is missing, the overlay keeps
        // whatever state it had.
        MultiTable multiTable = TableManager.Instance.GetMultiFirst();
        if(multiTable != null)
        {
            if (user.info.Level < multiTable.limitLv)
            {
                multiLockRoot.SetActive(true);
                multiLock.text = "Lv " + multiTable.limitLv.ToString();
            }
            else
            {
                multiLockRoot.SetActive(false);
            }
        }

        
        
        // Package 2 is the start package; OnStartPackageClick records it after a purchase, so its
        // button is hidden from then on.
        if (user.history.IsOwnPackage(2))
        {
            startPackage.SetActive(false);
        }
        else
        {
            startPackage.SetActive(true);
        }

        // native ad
        nativeAds.gameObject.SetActive(true);

        // bg
        if(user.pluginInfo.isFacebookLogin) {
            // A Facebook-logged-in user gets the small background and no Facebook button;
            // otherwise the big background and the button are shown.
            bgBig.SetActive(false);
            bgSmall.SetActive(true);
            facebookButton.SetActive(false);
        }
        else {
            bgBig.SetActive(true);
            bgSmall.SetActive(false);
            facebookButton.SetActive(true);
        }

        // event day multi
        eventDayMultiButton.SetActive(false);
        // The event-day button is hidden first and turned on only when table row 100 exists and
        // the user's level reaches its limitLv.
        MultiTable eventDayMultiTable = TableManager.Instance.GetMulti(100);
        if(eventDayMultiTable != null) {
            if(user.info.Level >= eventDayMultiTable.limitLv) {
                eventDayMultiButton.SetActive(true);
            }
        }

        // Every entry in aosButtons is switched on with no condition each time the lobby shows.
        foreach( var aos  in aosButtons) {
            aos.SetActive(true);
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the native ad is hidden here; the lobby object itself stays active.
    /// </summary>
    public override void HideTransparentView()
    {
        nativeAds.gameObject.SetActive(false);
    }

    /// <summary>
    /// The flag guard keeps a repeated request from replaying the tween: backwards opens the menu,
    /// forward closes it.
    /// </summary>
    void SetSideMenu(bool on)
    {
        if(on)
        {
            if(!m_SideMenuOn)
            {
                sideMenuAnim.DOPlayBackwards();

                m_SideMenuOn = true;
            }
        }
        else
        {
            if(m_SideMenuOn)
            {
                sideMenuAnim.DOPlayForward();

                m_SideMenuOn = false;
            }
        }
    }

    public void OnSideMenuClick()
    {
        SetSideMenu(!m_SideMenuOn);
    }

    public void OnBattleClick()
    {
        MultiTable table = TableManager.Instance.GetMultiFirst();
        if(table != null )
        {
            User user = AppManager.Instance.User;
            // With no first multiplayer row, the click does nothing at all.
            if(user.info.Level >= table.limitLv)
            {
                UIViewManager.Instance.PushView(typeof(UIMultiRooms));
            }
            else
            {
                // The message box gets an empty action, so closing it only dismisses the box.
                Action action = () =>
                {

                };
                UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(296), action);// "입장할수 레벨이 아닙니다. 레벨을 확인해 주세요"
            }
        }
    }

    public void OnStageClick()
    {
        UIViewManager.Instance.PushView(typeof(UIStageList));        
    }

    public void OnTwoPlayerClick()
    {
        AppManager.Instance.GameStart(GameType.TwoPlayer, -1);        
    }

    public void On100PinClick()
    {
        User user = AppManager.Instance.User;
        EventPin100 eventPin100 = AppManager.Instance.User.eventPin100;
        if (user.info.Level < eventPin100.GetLimitLevel())
        {
            Action action = () =>
            {

            };
            UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(296), action);// "입장할수 레벨이 아닙니다. 레벨을 확인해 주세요"
            return;
        }

        // Once the cooldown has run out, entry is free: the lock time is reset and saved before
        // the game starts, which begins a new cooldown.
        if (eventPin100.GetLeftTime().TotalSeconds <= 0)
        {
            eventPin100.ResetLockTime();
            AppManager.Instance.SaveLocalData();
            AppManager.Instance.GameStart(GameType.Pin100, -1);
            return;
        }

        // During the cooldown, entry is possible only while IsLeftAd allows it; each successful
        // video raises adShowCount and is saved before the game starts.
        if(eventPin100.IsLeftAd())
        {
            if (AdMobManager.Instance.IsRewardVideoLoaded())
            {
                AdMobManager.Instance.ShowRewardVideo((success) =>
                {
                    if (success)
                    {
                        eventPin100.adShowCount++;
                        AppManager.Instance.SaveLocalData();
                        AppManager.Instance.GameStart(GameType.Pin100, -1);
                    }
                    else
                    {
                        UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                    }

                }, "lobby_pin100_lefttime");
            }
            else
            {
                AdMobManager.Instance.ShowRewardVideoError();
            }
        }
        else
        {
            // Shown when the cooldown is still running and no ad entries are allowed.
            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(282)); // 입장 시간이 아닌 경우
        }
    }

    public void OnRankingClick()
    {
        
    }

    public void OnRulletClick()
    {
        EventRoulette eventRoulette = AppManager.Instance.User.eventRoulette;
        // Same gate as the 100-pin event: free entry after the cooldown ends, otherwise a rewarded
        // video while IsLeftAd allows it, with adShowCount raised and saved on success.
        if (eventRoulette.GetLeftTime().TotalSeconds <= 0)
        {
            eventRoulette.ResetLockTime();
            AppManager.Instance.SaveLocalData();
            UIViewManager.Instance.PushView(typeof(UILobbyRoulette));
            return;
        }

        if (eventRoulette.IsLeftAd())
        {
            if (AdMobManager.Instance.IsRewardVideoLoaded())
            {
                AdMobManager.Instance.ShowRewardVideo((success) =>
                {
                    if (success)
                    {
                        eventRoulette.adShowCount++;
                        AppManager.Instance.SaveLocalData();
                        UIViewManager.Instance.PushView(typeof(UILobbyRoulette));
                    }
                    else
                    {
                        UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                    }

                }, "lobby_roulette_lefttime");
            }
            else
            {
                AdMobManager.Instance.ShowRewardVideoError();
            }
        }
        else
        {
            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(282)); // 입장 시간이 아닌 경우
        }
    }

    public void OnEventDailyClick()
    {
        UIViewManager.Instance.PushView(typeof(UIEventDaily));
    }

    public void OnAchievementClick()
    {
        // Achievements need the network; without it a notice is shown and no login is tried.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(220));

            return;
        }
        
        if(GooglePlayManager.Instance.IsAuth)
        {
            GooglePlayManager.Instance.ShowAchievement();
        }
        else
        {
            // Without a Google Play session a login is attempted first, and the achievement screen
            // opens only if it succeeds.
            GooglePlayManager.Instance.Login((success)=>
            {
                if(success)
                {
                    GooglePlayManager.Instance.ShowAchievement();
                }
                else
                {
                    UIViewManager.Instance.Common.ShowTextNotice("GooglePlay login fail");
                }
            });
        }
    }

    /// <summary>
    /// Same flow as OnAchievementClick but opens the leaderboard.
    /// </summary>
    public void OnLeaderboardClick()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(220));

            return;
        }

        if(GooglePlayManager.Instance.IsAuth)
        {
            GooglePlayManager.Instance.ShowLeaderboard();
        }
        else
        {
            GooglePlayManager.Instance.Login((success)=>
            {
                if(success)
                {
                    GooglePlayManager.Instance.ShowLeaderboard();                 
                }
                else
                {
                    UIViewManager.Instance.Common.ShowTextNotice("GooglePlay login fail");
                }
            });
        }
    }

    public void OnFacebookClick()
    {
        UIViewManager.Instance.PushView(typeof(UIProfile));
    }

    void Update()
    {
        UpdatePin100();
    }

    /// <summary>
    /// Called every frame from Update, so the countdown text and the ad hint follow the remaining
    /// time live.
    /// </summary>
    void UpdatePin100()
    {
        User user = AppManager.Instance.User;
        EventPin100 eventPin100 = user.eventPin100;

        TimeSpan time = eventPin100.GetLeftTime();
        if (time.TotalSeconds > 0)
        {
            // Each part is padded to two digits, for example 1 h 5 min 9 s shows as 01:05:09; days
            // are not part of the text.
            pin100LeftTime.text = string.Format("{00:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);

            pin100LeftTimeRoot.SetActive(true);

            if(eventPin100.IsLeftAd())
            {
                pin100LeftTimeAdsRoot.SetActive(true);
            }
            else
            {
                pin100LeftTimeAdsRoot.SetActive(false);
            }
        }
        else
        {
            // When no time is left, the whole countdown is hidden and On100PinClick lets the
            // player in for free.
            pin100LeftTimeRoot.SetActive(false);
        }
    }

    public void OnStartPackageClick()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("package_id", 2);

        // The buy action only runs when UIShopPackage calls it; the purchase callback grants items
        // only on success.
        Action buyAction = () =>
        {
            PackageTable startPackageTable = TableManager.Instance.GetPackage(2);
            InAppManager.Instance.BuyProduct(startPackageTable.GetStoreId(), (success, inappId, reason)=>
            {
                if (success)
                {
                    List<PackageTable.Item> itemList = startPackageTable.GetItems();

                    User user = AppManager.Instance.User;

                    for (int i = 0; i < itemList.Count; ++i)
                    {
                        // Gold is added and the top bar is set at once; items with link_Id -1 are
                        // skipped; hearts add to stage playPoint; RemoveAds records package 1.
                        if (itemList[i].receiveType == ItemType.Gold)
                        {
                            user.info.Gold += itemList[i].count;

                            UIViewManager.Instance.Top.SetGold(user.info.Gold, false);
                        }
                        else if (itemList[i].receiveType == ItemType.Item)
                        {
                            if (itemList[i].link_Id != -1)
                                user.inventory.AddItem(itemList[i].link_Id, itemList[i].count);
                        }
                        else if (itemList[i].receiveType == ItemType.Heart)
                        {
                            user.stagePlay.playPoint += itemList[i].count;
                        }
                        else if (itemList[i].receiveType == ItemType.RemoveAds)
                        {
                            user.history.AddOwnPackage(1);
                        }
                    }

                    // Recording package 2 makes ShowView hide the start package button, and data
                    // is saved once after every item has been granted.
                    user.history.AddOwnPackage(2);

                    AppManager.Instance.SaveLocalData();

                    UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(22, InAppManager.Instance.GetTitle(startPackageTable.GetStoreId())));
                }
            });
        };

        Action closeAction = () =>
        {
            
        };

        // The pushed view is cast to UIShopPackage, so the type registered for it must be that
        // class for Create to receive the actions.
        UIShopPackage shopPackageView = (UIShopPackage)UIViewManager.Instance.PushView(typeof(UIShopPackage), param);
        shopPackageView.Create(buyAction, closeAction);
    }

    public void OnEventDayPvPClick()
    {
        // The event-day multiplayer view opens only with a network connection.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(220));

            return;
        }

        UIViewManager.Instance.PushView(typeof(UIEventDayMulti));
    }
}
