/*
 * Shows short popups over the bowling screen: a text notice, a knocked-down pin counter, a frame
 * notice, a level-up banner and one banner per scoring event such as spare, strike or perfect
 * game. Each public Show method starts a coroutine that activates a root object, fills its text,
 * optionally adjusts an Animator or plays a tween or particle effect, waits a fixed time and
 * deactivates the root again. Each popup kind has one shared root, so overlapping calls of the
 * same kind reuse it and the first coroutine to finish hides it. Scoring banners also play clap
 * and strike sounds through the SoundManager singleton.
 */
using BackEnd;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class UICommon : MonoBehaviour
{
    /// <summary>
    /// Serializable so the Root and its Text can be assigned together as one group in the
    /// Inspector; the other toast groups below follow the same pattern.
    /// </summary>
    [Serializable]
    public class ToastTextNotice
    {
        public GameObject Root;
        public Text Message;
    }

    [Serializable]
    public class ToastFallDownPinCount
    {
        public GameObject Root;
        public Text PinCount;
    }

    [Serializable]
    public class ToastFrameNotice
    {
        public GameObject Root;
        public Text FrameDesc;
    }

    [Serializable]
    public class ToastLevelUp
    {
        public GameObject Root;
        public Text level;
    }

    public ToastTextNotice TextNotice;
    public ToastFallDownPinCount FallDownPinCount;
    public ToastFrameNotice FrameNotice;
    public ToastLevelUp LevelUp;

    /// <summary>
    /// Banner objects activated by CoShowKnockDown for the matching BowlingScore.KnockDown value;
    /// Bagger is shared by the 4, 5 and 6 strike cases.
    /// </summary>
    public GameObject Spare;
    public GameObject Strike;

    public GameObject Double;
    public GameObject Turkey;
    public GameObject Bagger;
    public GameObject PerfectGame;

    public void ShowTextNotice(string message)
    {
        StartCoroutine(CoShowTextNotice(message));
    }

    /// <summary>
    /// Restarts every DOTweenAnimation on the root so the entrance tween replays even when an
    /// earlier notice left it finished, then hides the root after 1.5 seconds.
    /// </summary>
    IEnumerator CoShowTextNotice(string message)
    {
        TextNotice.Root.SetActive(true);
        TextNotice.Message.text = message;

       

        var tweens = TextNotice.Root.GetComponents<DOTweenAnimation>();
        for(int i = 0; i < tweens.Length; ++i)
        {
            tweens[i].DORestart(true);
        }

        yield return new WaitForSeconds(1.5f);

        

        TextNotice.Root.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// A count of zero shows nothing; otherwise the label reads, for example, "x7" for seven pins,
    /// and the popup stays up for 0.7 seconds.
    /// </summary>
    public void ShowKnockDownPins(int pinCount)
    {
        if(pinCount == 0)
        {
            return;
        }

        StartCoroutine(CoShowKnockDownPins(pinCount));
    }

    IEnumerator CoShowKnockDownPins(int pinCount)
    {
        FallDownPinCount.Root.SetActive(true);
        FallDownPinCount.PinCount.text = "x" + pinCount;

        Animator animator = FallDownPinCount.Root.GetComponent<Animator>();
        if(animator != null)
        {
            animator.speed = 0.9f;
        }

        yield return new WaitForSeconds(0.7f);

        FallDownPinCount.Root.SetActive(false);
        yield return null;
    }

    public void ShowFrameNotice(string frameDesc)
    {
        StartCoroutine(CoShowFrameNotice(frameDesc));
    }

    IEnumerator CoShowFrameNotice(string frameDesc)
    {
        FrameNotice.Root.SetActive(true);
        FrameNotice.FrameDesc.text = frameDesc;

        Animator animator = FrameNotice.Root.GetComponent<Animator>();
        if(animator != null)
        {
            animator.speed = 0.8f;
        }

        yield return new WaitForSeconds(0.85f);

        

        FrameNotice.Root.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// With no scoring event only a light clap plays, and only if at least one pin fell on this
    /// roll; any other event starts the banner coroutine. totalScore is used only by the
    /// perfect-game banner.
    /// </summary>
    public void ShowKnockDown(BowlingScore.KnockDown knockDown, int curKnockDown, int totalScore)
    {

        if (knockDown == BowlingScore.KnockDown.None)
        {
            if(curKnockDown > 0)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_clap1", 1f);
            }
            return;
        }

        StartCoroutine(CoShowKnockDown(knockDown, totalScore));
    }

    /// <summary>
    /// Timeline: clap immediately, banner on, strike/spare sound 0.6 seconds later, banner off
    /// after another 0.8 seconds, 1.4 seconds in total.
    /// </summary>
    IEnumerator CoShowKnockDown(BowlingScore.KnockDown knockDown, int totalScore)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_clap2", 1f);

        GameObject target = null;

        if(knockDown == BowlingScore.KnockDown.Spare)
        {
            target = Spare;
        } else if(knockDown == BowlingScore.KnockDown.Strike)
        {
            target = Strike;
        }
        else if (knockDown == BowlingScore.KnockDown.Double)
        {
            target = Double;
        }
        else if (knockDown == BowlingScore.KnockDown.Turkey)
        {
            target = Turkey;
        }
        else if (knockDown == BowlingScore.KnockDown.Bagger4)
        {
            target = Bagger;
            // The shared Bagger banner gets its strike count written into the child Text named
            // "StrikeCount"; if that child is missing the text keeps its previous value.
            Text t = UtilFind.GetComponentInChildren<Text>(target, "StrikeCount");
            if(t != null)
            {
                t.text = "4";
            }
        }
        else if (knockDown == BowlingScore.KnockDown.Bagger5)
        {
            target = Bagger;
            Text t = UtilFind.GetComponentInChildren<Text>(target, "StrikeCount");
            if (t != null)
            {
                t.text = "5";
            }
        }
        else if (knockDown == BowlingScore.KnockDown.Bagger6)
        {
            target = Bagger;
            Text t = UtilFind.GetComponentInChildren<Text>(target, "StrikeCount");
            if (t != null)
            {
                t.text = "6";
            }
        }
        else if (knockDown == BowlingScore.KnockDown.PerfectGame)
        {
            target = PerfectGame;
            Text t = UtilFind.GetComponentInChildren<Text>(target, "StrikeCount");
            if (t != null)
            {
                // For a perfect game the same child label shows the final score instead of a
                // strike count.
                t.text = totalScore.ToString();
            }
            
        }







        target.SetActive(true);

        yield return new WaitForSeconds(0.6f);


        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_strikespare", 1f);

        yield return new WaitForSeconds(0.8f);


        target.SetActive(false);
        yield return null;
    }

    public void ShowLevelUp()
    {
        StartCoroutine(CoShowLevelUp());
    }

    /// <summary>
    /// The level is read when ShowLevelUp is called, because a coroutine runs synchronously up to
    /// its first yield, so the user's level must already be raised by then.
    /// </summary>
    IEnumerator CoShowLevelUp()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        LevelUp.Root.SetActive(true);
        LevelUp.level.text = user.info.Level.ToString();
        ParticleSystem particle = LevelUp.Root.GetComponent<ParticleSystem>();
        if(particle != null)
        {
            particle.Play();
        }
        yield return new WaitForSeconds(2f);

        LevelUp.Root.SetActive(false);
        yield return null;
    }

    
}
