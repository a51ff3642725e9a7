/*
 * In-game HUD for the single pin-100 mode. ShowView hides the shared top bar and shows the
 * player's name, level, experience and image. Game code calls Init with the frame count and table,
 * then SetInitPins, SetRemainPins, SetFrame and SetScore as play proceeds, and these forward to
 * the pin, score and goal child widgets. Cancel asks for confirmation and then returns to the
 * lobby.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp;

public class UISinglePin100Play : UIView
{
    public Text userName;
    public Image userImage;
    public Image flag;

    public Text level;
    public Image expGauage;

    public UIPin pin;
    public UISinglePlayScore score;
    public UISinglePin100PlayGoal goal;

    public override void InitView()
    {
    }

    public override void ShowView()
    {
        UIViewManager.Instance.Top.gameObject.SetActive(false);

        gameObject.SetActive(true);

        User user = AppManager.Instance.User;

        SetUser(user);
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void Init(int totalFrame, SinglePin100Table pin100Table)
    {
        score.Init(totalFrame);
        // The score panel is switched on here; ActiveScore can hide it later.
        score.SetActive(true);

        goal.Init(pin100Table);
    }

    public void OnCancelClick()
    {
        System.Action okCallback = delegate
        {
            UIViewManager.Instance.RemoveAll();
            // On confirm, every view is cleared and the lobby view is pushed before AppManager
            // switches to the lobby.
            UIViewManager.Instance.PushView(typeof(UILobby));
            AppManager.Instance.GotoLobby();
        };

        // Cancel
        System.Action cancelCallback = delegate
        {
            // Do ... nothing ...
        };

        UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(53), okCallback, cancelCallback);
    }

    public void SetGameType(GameType gameType)
    {
    }

    public void SetInitPins()
    {
        pin.Init(UIPin.PinType.HitZone);
    }

    public void SetRemainPins(List<int> pinNumbers)
    {
        pin.SetRemainPins(pinNumbers);
    }

    public void SetFrame(int frameNum)
    {
        score.SetFrame(frameNum);
    }

    public void ActiveScore(bool isActive)
    {
        score.SetActive(isActive);
    }

    public void SetScore(BowlingScore bowlingScore, SinglePin100Table table)
    {
        score.SetScore(bowlingScore);
        // The goal widget receives the running total together with the mode table for comparison.
        goal.Set(bowlingScore.TotalScore, table);
    }

    public void SetName(string name)
    {
        userName.text = name;
    }

    public void SetLevel(long level)
    {
        this.level.text = level.ToString();
    }

    public void SetExp(long curExp, long needExp)
    {
        // A required experience of zero returns early to avoid dividing by zero. Otherwise the
        // fill is a fraction, so 30 of 120 gives 0.25.
        if (needExp == 0)
            return;

        expGauage.fillAmount = (float)curExp / (float)needExp;
    }

    public void SetUser(User user)
    {
        SetName(user.info.UserName);
        SetLevel(user.info.Level);

        LevelTable levelTable = SingletonMonoBehaviour<TableManager>.Instance.GetLevel(user.info.Level);
        // With no table for the current level, the gauge keeps its previous fill.
        if (levelTable != null)
        {
            SetExp(user.info.Exp, levelTable.NeedExp);
        }

        // 사용자 이미지.
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(userImage, user.info.Image);
    }
}
