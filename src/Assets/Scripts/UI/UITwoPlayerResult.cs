/*
 * Shows the result screen after a two-player game: both total scores and a winner label. Showing
 * it switches the shared top bar to its simple layout filled with the current user. Removing it
 * restores the detailed layout. After the result is shown, it waits 3s and tells GameManager the
 * result step is over. Escape asks to confirm leaving when this view is in front; otherwise it
 * backs out one view.
 */
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITwoPlayerResult : UIView
{
   
	public Text gameType;
	public Text result;
	public Text player1Score;
	public Text player2Score;
	/// <summary>
	/// SetUser is called without animation, so the bar simply shows current values.
	/// </summary>
	public override void ShowView()
    {
        gameObject.SetActive(true);

        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetActive(UITop.Show.Simple);

        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetUser(user);
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public override void RemoveView()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetActive(UITop.Show.Detail);
        
    }

    /// <summary>
    /// Clears the whole view stack before pushing the lobby, so no game views remain beneath it.
    /// </summary>
    public void OnGotoLobby()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));

        SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
    }

    /// <summary>
    /// Removes only this view before restarting the game.
    /// </summary>
    public void OnRetryOrNextStageClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
        SingletonMonoBehaviour<GameManager>.Instance.GameRestart();
    }

	public void SetResult(BowlingScore player1,BowlingScore player2)
    {
        ShowStep(player1, player2);
    }

    /// <summary>
    /// The coroutine runs on this component, so the view must be active when SetResult is called.
    /// </summary>
    void ShowStep(BowlingScore player1, BowlingScore player2)
    {
        StartCoroutine(CoShowStep(player1, player2));
    }

    IEnumerator CoShowStep(BowlingScore player1, BowlingScore player2)
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        player1Score.text = player1.TotalScore.ToString();
        player2Score.text = player2.TotalScore.ToString();

        // Compares totals, e.g. 180 against 150 gives "Player1 Win", and equal totals give "Draw".
        if(player1.TotalScore> player2.TotalScore)
        {
            result.text = "Player1 Win";

        }
        else if(player1.TotalScore < player2.TotalScore)
        {
            result.text = "Player2 Win";
        }
        else
        {
            result.text = "Draw";
        }


        yield return new WaitForSeconds(3f);

        
        // Runs only after the 3s pause, so the result stays readable before the game moves on.
        SingletonMonoBehaviour<GameManager>.Instance.GameResultEnd(false);


        yield return null;
    }

    /// <summary>
    /// Update runs only while this view is active. Escape asks for confirmation only when this view
    /// is in front; otherwise it goes back one view.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UITwoPlayerResult))
            {
                Action okAction = () =>
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));

                    SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
                };
                Action cancelAction = () =>
                {
                    
                };
                SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199),
                    UtilLocal.Get(76)/*화면을 나가면 게임이 종료됩니다. 종료하시겠습니까? */, okAction, cancelAction);
            }
            else
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
            }
        }

    }
}
