/*
 * Runs the matchmaking intro before a multiplayer game. MatchingStart shows the chosen room's
 * title and the local player's details while a slot machine spins for the opponent. Once an
 * opponent is found, MatchEnd takes the fee from the user's gold and stops the slot on the
 * opponent's picture. It then reveals the opponent's name and flag, after which the view removes
 * itself. OnGoldCollisionStart counts the total fee label up, and OnCancelClick hands cancelling
 * to OnCancelMatching.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiStart : UIView
{
    [System.Serializable]
    public class UITitle
    {
        public GameObject root;
        public int multiId;
    }

    [System.Serializable]
    public class UIUserInfo
    {
        public Text userName;
        public Image userImage;
        public Image flag;
        public Text fee;
        public GameObject feeEffect;
    }

    public List<UITitle> titles;
    public DOTweenAnimation totalFeeRoot;
    public Text totalFee;
    public DOTweenAnimation back;
    public UIUserInfo me;
    public UIUserInfo opponet;
    public UISlotMachine01 slotMachine01;

    /// <summary>
    /// Set by MatchingStart. MatchEnd and OnGoldCollisionStart read its fee, so they expect
    /// MatchingStart to have run first.
    /// </summary>
    private MultiTable m_MultiTable;
    /// <summary>
    /// Reset on each matching, so the fee is taken at most once even if MatchEnd is called
    /// repeatedly.
    /// </summary>
    private bool m_PayFee;
    public System.Action OnCancelMatching;

    public Animator animator;

    /// <summary>
    /// ShowViewFirst sets this to false, so the next ShowView plays the full intro and resets the
    /// fee display. Later shows only trigger the idle state.
    /// </summary>
    private bool m_IsFirst = false;
    public override void InitView()
    {
    }

    public override void ShowViewFirst()
    {
        m_IsFirst = false;
    }

    public override void ShowView()
    {
        if (m_IsFirst == false)
        {
            gameObject.SetActive(true);

            animator.SetTrigger("play");

            m_IsFirst = true;
            SingletonMonoBehaviour<UIViewManager>.Instance.Top.gameObject.SetActive(true);
            me.feeEffect.SetActive(false);
            opponet.feeEffect.SetActive(false);
            totalFee.text = "0";
            totalFeeRoot.gameObject.SetActive(false);
            back.gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            animator.SetTrigger("idle");
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public override void RemoveView()
    {
        gameObject.SetActive(false);
    }

    public void MatchingStart(MultiTable multi)
    {
        m_MultiTable = multi;
        m_PayFee = false;
        StartCoroutine(CoMatchingStart());
    }

    IEnumerator CoMatchingStart()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        for (int i = 0; i < titles.Count; i++)
        {
            if (titles[i].multiId == m_MultiTable.id)
            {
                titles[i].root.SetActive(true);
            }
            else
            {
                titles[i].root.SetActive(false);
            }
        }

        me.flag.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetFlag(user.info.Country);
        me.userName.text = user.info.UserName;
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(me.userImage, user.info.Image);
        me.fee.text = UtilString.GetComma(m_MultiTable.fee);
        // The opponent's flag and name stay hidden until CoCalcBet fills them, and both fee labels
        // show the room fee in the meantime.
        opponet.flag.gameObject.SetActive(false);
        opponet.userName.gameObject.SetActive(false);
        opponet.fee.text = UtilString.GetComma(m_MultiTable.fee);
        slotMachine01.startSlotMachine();
        yield return new WaitForSeconds(0.4f);
        back.gameObject.SetActive(true);
        back.DORestart(false);
        yield return null;
    }

    public void MatchEnd(UserInfo opponet)
    {
        if (m_PayFee == false)
        {
            m_PayFee = true;
            User user = SingletonMonoBehaviour<AppManager>.Instance.User;
            // The fee is subtracted and saved locally here, at match end, not when matching
            // begins.
            user.info.Gold -= m_MultiTable.fee;
            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData(null);
            totalFeeRoot.gameObject.SetActive(true);
            totalFeeRoot.DORestart(false);
            back.DOPlayBackwards();
            StartCoroutine(CoCalcBet(user.info, opponet));
        }
    }

    /// <summary>
    /// The parameters me and opponet hold the players' data, while the matching UI fields are
    /// reached through this.
    /// </summary>
    IEnumerator CoCalcBet(UserInfo me, UserInfo opponet)
    {
        slotMachine01.stopSlotMachine(opponet.Image);
        // Waits three seconds after stopping the slot before zeroing both fee labels and revealing
        // the opponent.
        yield return new WaitForSeconds(3f);
        this.me.fee.text = "0";
        this.opponet.fee.text = "0";
        this.me.feeEffect.SetActive(true);
        this.opponet.feeEffect.SetActive(true);
        this.opponet.flag.gameObject.SetActive(true);
        this.opponet.userName.gameObject.SetActive(true);
        this.opponet.flag.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetFlag(opponet.Country);
        this.opponet.userName.text = opponet.UserName;

        // Three more seconds pass in total before the view removes itself.
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(2f);
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
        yield return null;
    }

    public void OnGoldCollisionStart()
    {
        // Killing the label's transform tweens first keeps a repeated call from stacking punches.
        // The count runs from 0 to twice the fee over one second; for example, a fee of 500 ends
        // at 1,000.
        totalFee.transform.DOKill(false);
        totalFee.transform.DOPunchPosition(Vector3.up * 15f, 0.15f, 10, 1).SetLoops(7);
        DOVirtual.Float(0, m_MultiTable.fee * 2f, 1f, (float value) =>
        {
            totalFee.text = UtilString.GetComma((long)value);
        }).SetEase(Ease.InOutBounce);
    }

    public void OnCancelClick()
    {
        back.gameObject.SetActive(false);
        if (OnCancelMatching != null)
        {
            OnCancelMatching();
            // Clearing the callback makes later clicks do nothing until a new one is assigned.
            OnCancelMatching = null;
        }
    }
}
