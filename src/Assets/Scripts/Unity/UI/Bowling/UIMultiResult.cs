/*
 * Runs the result screen shown after a multiplayer bowling match. A SetResult variant stores the
 * table, sets the icon and calls SaveStep. SaveStep decides win, lose or draw, applies gold, exp,
 * history and level changes to the user, posts event-day ranking data and saves. It then starts
 * CoShowStep, which reveals names, scores, the fee animation, exp and level-up in timed stages.
 * EndStep runs at the end, directly or after the level-up reward view closes. It re-enables the
 * buttons and reports the result to GameManager. Searching again restarts the game, first
 * disconnecting from Photon when connected and finishing the restart in OnDisconnected.
 */
using DG.Tweening;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiResult : UIView, IConnectionCallbacks
{
    /// <summary>
    /// Per-player widgets on the result screen. The win badge and fee effect are toggled by
    /// CoShowStep.
    /// </summary>
    [Serializable]
    public class UIUserInfo
    {
        public Text userName;
        public Image userImage;
        public GameObject win;
        public Text score;
        public GameObject feeEffect;
        public Image flag;
    }
    public GameObject totalFeeRoot;
    public Text totalFee;
    public GameObject draw;
    public UIUserInfo me;
    public UIUserInfo opponet;
    public GameObject back;
    public GameObject searchOpponet;

    /// <summary>
    /// Table of the match just played. It supplies the fee, rewards, icon and type, and is read
    /// again by the buttons and Escape handling, so a SetResult variant must run before them.
    /// </summary>
    private MultiTable m_MultiTable;

    /// <summary>
    /// Keeps the back button hidden only on the first show after RemoveView; later shows leave its
    /// state as EndStep set it.
    /// </summary>
    private bool m_FirstShowView = false;

    public override void ShowView()
    {
        me.feeEffect.SetActive(false);
        opponet.feeEffect.SetActive(false);

        gameObject.SetActive(true);
        if (m_FirstShowView == false)
        {
            back.SetActive(false);
            m_FirstShowView = true;
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetActive(UITop.Show.Simple);
        var user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetUser(user, false);

        // Reset on each show so a previous match's outcome or pending disconnect does not carry
        // over.
        m_Win = false;
        m_IsForceDisconnect = false;
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing the flag makes the next ShowView hide the back button again.
    /// </summary>
    public override void RemoveView()
    {
        m_FirstShowView = false;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetActive(UITop.Show.Detail);
    }

    public Image icon;
    /// <summary>
    /// Normal ending: the outcome is decided by comparing total scores in SaveStep.
    /// </summary>
    public void SetResult(BowlingScore meScore, BowlingScore opponetScore, UserInfo opponetInfo, MultiTable multiTable)
    {
        m_MultiTable = multiTable;
        icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(m_MultiTable.iconName);
        this.searchOpponet.SetActive(false);

        SaveStep(meScore, opponetScore, opponetInfo, multiTable);
    }

    /// <summary>
    /// Forces a win regardless of scores. Used with SetResultForceLose for matches that end early.
    /// </summary>
    public void SetResultForceWin(BowlingScore meScore, BowlingScore opponetScore, UserInfo opponetInfo, MultiTable multiTable)
    {
        m_MultiTable = multiTable;
        icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(m_MultiTable.iconName);
        this.searchOpponet.SetActive(false);

        SaveStep(meScore, opponetScore, opponetInfo, multiTable, true);
    }

    public void SetResultForceLose(BowlingScore meScore, BowlingScore opponetScore, UserInfo opponetInfo, MultiTable multiTable)
    {
        m_MultiTable = multiTable;
        icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(m_MultiTable.iconName);
        this.searchOpponet.SetActive(false);

        SaveStep(meScore, opponetScore, opponetInfo, multiTable, false, true);
    }

    public enum MatchResult
    {
        Win,
        Lose,
        Draw,
    }
    /// <summary>
    /// Rewards are applied to user data here, before anything is shown. A later display failure
    /// therefore does not undo them, and calling this twice would apply them twice.
    /// </summary>
    private void SaveStep(BowlingScore meScore, BowlingScore opponetScore, UserInfo opponetInfo, MultiTable multiTable, bool forceWin = false, bool forceLose = false)
    {
        var user = SingletonMonoBehaviour<AppManager>.Instance.User;
        var history = user.history;

        addExpRoot.SetActive(false);
        var isLevelUp = false;

        MatchResult matchResult = MatchResult.Draw;
        // Forced flags take precedence over scores. forceWin is checked first, so it wins if both
        // are set.
        if (forceWin == true)
        {
            matchResult = MatchResult.Win;
        }
        else if (forceLose == true)
        {
            matchResult = MatchResult.Lose;
        }
        else if (meScore.TotalScore > opponetScore.TotalScore)
        {
            matchResult = MatchResult.Win;
        }
        else if (meScore.TotalScore < opponetScore.TotalScore)
        {
            matchResult = MatchResult.Lose;
        }
        else if (meScore.TotalScore == opponetScore.TotalScore)
        {
            matchResult = MatchResult.Draw;
        }

        long totalExp = 0;
        long totalGold = 0;
        if (matchResult == MatchResult.Win)
        {
            // The winner takes both fees plus a gold bonus. With fee 100 and GetGoldUp 0.1, getFee
            // is 200 and totalGold is 200 + 20 = 220.
            var getFee = multiTable.fee * 2;

            // Win exp scales with score. With a score of 150 and rewardExp 0.5, totalExp is 75. A
            // loss gives the flat defeatExp instead, and a draw gives no exp.
            totalExp = Mathf.FloorToInt(meScore.TotalScore * multiTable.rewardExp);
            totalGold = getFee + Mathf.FloorToInt(getFee * user.inventory.GetGoldUp());
            user.info.Gold += totalGold;
            user.info.Exp += totalExp;

            history.multi.win++;
            history.multi.winStreak++;
            history.multi.rewardTotal += totalGold;

            m_Win = true;
        }
        else if (matchResult == MatchResult.Lose)
        {
            totalExp = multiTable.defeatExp;
            user.info.Exp += totalExp;

            history.multi.lose++;
            history.multi.winStreak = 0;
        }
        else if (meScore.TotalScore == opponetScore.TotalScore)
        {
            // A draw refunds the player's own fee, gives no exp and leaves totalGold at 0, so no
            // gold animation plays later.
            user.info.Gold += multiTable.fee;

            history.multi.draw++;
            history.multi.winStreak = 0;
        }
        // Each branch above adds to one counter, so playCount already includes this match. An
        // average of 100 over 1 game plus a 150 game gives (100×1 + 150)/2 = 125.
        long playCount = history.multi.win + history.multi.lose + history.multi.draw;
        history.multi.averageScore = (history.multi.averageScore * (playCount - 1) + meScore.TotalScore) / playCount;

        var tableMGR = SingletonMonoBehaviour<TableManager>.Instance;
        var myLevel = tableMGR.GetLevel(user.info.Level);
        var nextLevel = tableMGR.GetLevel(user.info.Level + 1);
        // At most one level per match: with NeedExp 100 and Exp 130, Level goes up by 1 and Exp
        // becomes 30, even if the remainder would cover another level. With no next level, Exp is
        // capped at the current NeedExp.
        if (nextLevel != null)
        {
            myLevel = tableMGR.GetLevel(user.info.Level);
            if (user.info.Exp >= myLevel.NeedExp)
            {
                user.info.Exp -= myLevel.NeedExp;
                user.info.Level++;
                isLevelUp = true;
            }
        }
        else
        {
            myLevel = tableMGR.GetLevel(user.info.Level);
            if (user.info.Exp >= myLevel.NeedExp)
            {
                user.info.Exp = myLevel.NeedExp;
            }
        }

        //
        // multi score
        //
        if (m_MultiTable.multiType == MultiType.EventDay)
        {
            // Event-day counters are reset when the server timestamp differs from the stored one.
            // A draw changes neither counter, but the recomputed score is still submitted. This
            // runs when the timestamp request calls back, and the save below does not wait for it.
            SingletonMonoBehaviour<AppManager>.Instance.eventDayMultiRankingController.RequestTimeStamp((createTimeStamp) =>
            {
                if (user.eventDayMulti.timeStamp != createTimeStamp)
                {
                    user.eventDayMulti.Reset(createTimeStamp);
                }

                if (matchResult == MatchResult.Win)
                {
                    user.eventDayMulti.win++;
                }
                else if (matchResult == MatchResult.Lose)
                {
                    user.eventDayMulti.lose++;
                }

                var score = EventDayMulti.GetScore(user.eventDayMulti.win, user.eventDayMulti.lose);
                SingletonMonoBehaviour<AppManager>.Instance.eventDayMultiRankingController.AddScore(user.uniqueId, user.info.UserName, user.info.Level, user.info.Country, user.info.Image, score);
            });
        }

        SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

        // Passes the computed results to the coroutine so the display needs no recalculation.
        StartCoroutine(CoShowStep(meScore, opponetInfo, opponetScore, multiTable, isLevelUp, matchResult, totalExp, totalGold));
    }

    public GameObject addExpRoot;
    public Text addExp;

    /// <summary>
    /// Staged reveal: names, scores, avatars and flags at once; the result after 2.5 s; exp, the
    /// top bar and the leaderboard after 3 more seconds; then level-up or EndStep.
    /// </summary>
    private IEnumerator CoShowStep(BowlingScore meScore, UserInfo opponetInfo, BowlingScore opponetScore, MultiTable multiTable, bool isLevelUp, MatchResult matchResult, long getTotalExp, long getTotalGold)
    {
        var user = SingletonMonoBehaviour<AppManager>.Instance.User;

        draw.SetActive(false);
        me.win.SetActive(false);
        opponet.win.SetActive(false);
        totalFee.text = UtilString.GetComma(multiTable.fee * 2);

        me.userName.text = user.info.UserName;
        me.score.text = meScore.TotalScore.ToString();
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(me.userImage, user.info.Image);

        opponet.userName.text = opponetInfo.UserName;
        opponet.score.text = opponetScore.TotalScore.ToString();
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(opponet.userImage, opponetInfo.Image);

        me.flag.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetFlag(user.info.Country);
        opponet.flag.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetFlag(opponetInfo.Country);

        yield return new WaitForSeconds(2.5f);

        if (matchResult == MatchResult.Win)
        {
            // Kills earlier tweens on the fee text so repeated results do not stack punches.
            totalFee.transform.DOKill(false);
            totalFee.transform
                .DOPunchPosition(Vector3.up * 15, 0.15f, 10, 1.0f, false)
                .SetLoops(7);

            // In all three outcomes the pot of two fees counts down to 0 over 1 s. Only the badges
            // and fee effects differ.
            DOVirtual.Float(m_MultiTable.fee * 2, 0, 1, (value) =>
            {
                totalFee.text = UtilString.GetComma((long)value);
            })
            .SetEase(Ease.InOutBounce);

            me.win.SetActive(true);
            opponet.win.SetActive(false);
            me.feeEffect.SetActive(true);

            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_win");
        }
        else if (matchResult == MatchResult.Lose)
        {
            totalFee.transform.DOKill(false);
            totalFee.transform
                .DOPunchPosition(Vector3.up * 15, 0.15f, 10, 1.0f, false)
                .SetLoops(7);

            DOVirtual.Float(m_MultiTable.fee * 2, 0, 1, (value) =>
            {
                totalFee.text = UtilString.GetComma((long)value);
            })
            .SetEase(Ease.InOutBounce);

            me.win.SetActive(false);
            opponet.win.SetActive(true);
            opponet.feeEffect.SetActive(true);

            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_lose");
        }
        else
        {
            totalFee.transform.DOKill(false);
            totalFee.transform
                .DOPunchPosition(Vector3.up * 15, 0.15f, 10, 1.0f, false)
                .SetLoops(7);

            DOVirtual.Float(m_MultiTable.fee * 2, 0, 1, (value) =>
            {
                totalFee.text = UtilString.GetComma((long)value);
            })
            .SetEase(Ease.InOutBounce);

            me.win.SetActive(false);
            opponet.win.SetActive(false);
            // A draw shows the draw label and both fee effects, since each player gets their fee
            // back.
            draw.SetActive(true);
            me.feeEffect.SetActive(true);
            opponet.feeEffect.SetActive(true);
        }

        yield return new WaitForSeconds(3);

        // Hidden when no exp was earned, which is always the case on a draw. The child
        // DOTweenAnimations are restarted so the popup animates on each show.
        if (getTotalExp > 0)
        {
            addExpRoot.gameObject.SetActive(true);
            addExp.text = "Exp +" + getTotalExp.ToString();

            var addExpAnims = addExpRoot.GetComponentsInChildren<DOTweenAnimation>();
            if (addExpAnims != null)
            {
                for (int i = 0; i < addExpAnims.Length; i++)
                {
                    addExpAnims[i].DORestart(false);
                }
            }
        }

        // Refreshes the top bar with animation now that gold and exp have changed; the gold effect
        // plays only when gold was won.
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetUser(user, true);
        if (getTotalGold > 0)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetGoldUp();
        }

        // Reports the lifetime multiplayer win count, not this match's score, and only when signed
        // in.
        if (SingletonMonoBehaviour<GooglePlayManager>.Instance.IsAuth == true)
        {
            var multi = user.history.multi;
            SingletonMonoBehaviour<GooglePlayManager>.Instance.ReportScore("YOUR_LEADERBOARD_ID", multi.win);
        }

        // On level-up, EndStep is deferred until the reward view closes through OnLevelUpClose.
        if (isLevelUp == true)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowLevelUp();
            yield return new WaitForSeconds(2.0f);
            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILevelUpReward), null, OnLevelUpClose);
        }
        else
        {
            EndStep();
        }

        yield return null;
    }

    private void OnLevelUpClose(Dictionary<string, object> message)
    {
        EndStep();
    }
    /// <summary>
    /// Set only by a win in SaveStep and reset by ShowView; EndStep passes it to GameManager.
    /// </summary>
    private bool m_Win;
    /// <summary>
    /// Final stage: enables the search and back buttons, which stay hidden while the result plays.
    /// </summary>
    private void EndStep()
    {
        searchOpponet.SetActive(true);
        back.SetActive(true);
        SingletonMonoBehaviour<GameManager>.Instance.GameResultEnd(m_Win);
    }

    /// <summary>
    /// Rebuilds the view stack as lobby plus either the room list or the event-day view, chosen by
    /// table type, then returns to the lobby.
    /// </summary>
    public void OnCancelClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));

        if (m_MultiTable.multiType == MultiType.Normal)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiRooms));
        }
        else
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIEventDayMulti));
        }

        SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
    }

    /// <summary>
    /// Playing again needs at least one fee in gold; otherwise a gold prompt offers to open the
    /// shop tab in the lobby.
    /// </summary>
    public void OnSerachOpponetClick()
    {
        var user = SingletonMonoBehaviour<AppManager>.Instance.User;
        if (user.info.Gold >= m_MultiTable.fee)
        {
            // When connected, the restart waits for OnDisconnected. The flag marks the disconnect
            // as requested, and callbacks are registered only for this.
            if (PhotonNetwork.IsConnected == true)
            {
                m_IsForceDisconnect = true;
                PhotonNetwork.AddCallbackTarget(this);
                PhotonNetwork.Disconnect();
            }
            else
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                SingletonMonoBehaviour<GameManager>.Instance.GameDestroy();
                SingletonMonoBehaviour<GameManager>.Instance.GameStart(GameType.MultiPin10, m_MultiTable.id);
            }
        }
        else
        {
            Action onOk = () =>
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
            };
            Action onCancel = () => { };

            SingletonMonoBehaviour<UIViewManager>.Instance.ShowGoldMessageBox(onOk, onCancel);
        }
    }
    /// <summary>
    /// Set just before a requested Photon disconnect so OnDisconnected restarts the game. ShowView
    /// clears it.
    /// </summary>
    private bool m_IsForceDisconnect = false;

    /// <summary>
    /// Escape while this screen is in front asks for confirmation before leaving to the lobby. For
    /// any other front view it just steps back.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UIMultiResult))
            {
                Action ok = () =>
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
                    SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();

                    if (m_MultiTable.multiType == MultiType.Normal)
                    {
                        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiRooms));
                    }
                    else
                    {
                        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIEventDayMulti));
                    }
                };
                Action cancel = () => { };
                SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(76), ok, cancel);
            }
            else
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
            }
        }
    }

    #region IConnectionCallbacks
    /// <summary>
    /// These connection callbacks have no work here; only OnDisconnected is used.
    /// </summary>
    public void OnConnected()
    {
    }
    public void OnConnectedToMaster()
    {
    }
    public void OnDisconnected(DisconnectCause cause)
    {
        // Unregisters right away, so the callback handles one disconnect per registration from
        // OnSerachOpponetClick.
        PhotonNetwork.RemoveCallbackTarget(this);
        if (m_IsForceDisconnect == true)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
            SingletonMonoBehaviour<GameManager>.Instance.GameDestroy();
            SingletonMonoBehaviour<GameManager>.Instance.GameStart(GameType.MultiPin10, m_MultiTable.id);
        }
    }
    public void OnRegionListReceived(RegionHandler regionHandler)
    {
    }
    public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {
    }
    public void OnCustomAuthenticationFailed(string debugMessage)
    {
    }
    #endregion
}
