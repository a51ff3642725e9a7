/*
 * Shows the single-player stage screen: the player's name, level, experience gauge and portrait,
 * plus pin, score and stage-goal widgets. ShowView hides the view manager's current top view,
 * activates this one and fills the player panel from the app's current user. Pin, frame and score
 * calls are passed straight to the child widgets. Cancel asks for confirmation, then clears all
 * views and returns to the lobby.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISingleStagePlay : UIView
{
    public Text userName;
    public Image userImage;
    public Image flag;
    public Text level;
    public Image expGauage;
    public UIPin pin;
    public UISinglePlayScore score;
    public UIPlayStageGoal goal;
    public UIStageGoalNotice goalNotice;
    public GameObject mainRoot;

    public override void InitView()
    {
    }

    public override void ShowView()
    {
        // Turns off the current top view so it does not show under this screen; HideView does not
        // turn it back on.
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.gameObject.SetActive(false);
        gameObject.SetActive(true);

        var user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SetUser(user);
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void Init(int totalFrame)
    {
        score.Init(totalFrame);
        score.SetActive(true);
    }
    
    public void OnCancelClick()
    {
        // Runs only when the player confirms the message box. Outside a tutorial it pushes the
        // lobby and then the stage list; during a tutorial it marks the tutorial as ended and
        // pushes only the lobby. GotoLobby runs last in both cases.
        Action comfirm = () =>
        {

            //팝업창이 닫히도록 하고
            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
            //UILobby 생성
            if (!SingletonMonoBehaviour<TutorialManager>.Instance.IsPlay())
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby), null, null);
                //스테이지 화면(싱글 플레이 준비) 노출
                SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIStageList), null, null);

            }
            else
            {
                SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState(TutorialManager.State.PlayEnd);
                SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby), null, null);
            }
            
            SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
        };
			
        // Declining does nothing here, so play goes on.
        Action cancel = () =>
        {
            //nothing
        };
        SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(53), comfirm, cancel);
    }

    public void SetInitPins()
    {
        pin.Init(UIPin.PinType.HitZone);
    }

    public void SetRemainPins(System.Collections.Generic.List<int> pinNumbers)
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
    
    public void SetScore(BowlingScore bowlingScore)
    {
        score.SetScore(bowlingScore);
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
        // A zero requirement would divide by zero, so the gauge keeps its previous fill. For
        // example, curExp 30 and needExp 120 give a fill of 0.25.
        if (needExp == 0)
            return;
        expGauage.fillAmount = (float)curExp / needExp;
    }
    
    public void SetUser(User user)
    {
        SetName(user.info.UserName);
        SetLevel(user.info.Level);
        var levelTable = SingletonMonoBehaviour<TableManager>.Instance.GetLevel(user.info.Level);
        // If the level has no table entry, the experience gauge is left as it was.
        if (levelTable != null)
        {
            SetExp(user.info.Exp, levelTable.NeedExp);
        }
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(userImage, user.info.Image);
    }
}
