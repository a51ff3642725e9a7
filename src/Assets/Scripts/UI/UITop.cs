/*
 * Drives the top bar that shows the player's name, picture, flag, level, gold, stage play points
 * and experience gauge, drawn in both a detailed layout and a simple layout. SetUser is the main
 * entry point. It reads a User and passes each value to a setter, which either writes the text at
 * once or, when animation is asked for, compares with the last value kept in the m_Old* fields and
 * plays DOTween punches, counters and sounds only on a change. SetActive records the visible
 * layout, and GetGoldPos/GetExpPos use it to aim the flying gold and exp particles, whose
 * collision callbacks then refresh the bar with animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ExtensionMethods;

public class UITop : MonoBehaviour
{
    /// <summary>
    /// Layout modes used by SetActive: Detail shows detailRoot, Simple shows simpleRoot and hides
    /// the gold-up badge, and AllHide deactivates the whole bar.
    /// </summary>
    public enum Show
    {
        Detail,
        Simple,
        AllHide
    }

    /// <summary>
    /// Controls of the detailed layout; the simple* fields below are their copies, and each setter
    /// updates both sets in the same call.
    /// </summary>
    [SerializeField] Text m_UserName;
    [SerializeField] Image m_UserImage;
    [SerializeField] Image m_Flag;
    [SerializeField] Text m_Level;
    [SerializeField] Text m_Gold;
    [SerializeField] Image m_ExpGauage;

    public Transform expIcon;
    public Transform goldIcon;

    public Text simpleLevel;
    public Image simpleExpGauage;
    public Transform simpleExpIcon;
    public Text simpleGold;
    public Transform simpleGoldIcon;
    public Text simpleStagePlayPoint;

    /// <summary>
    /// Last value passed to each setter. Animated calls compare against these to decide whether
    /// anything changed, and the gold and play point counters start from them. All begin at 0, so
    /// on the first SetUser any level above 0 counts as a level-up.
    /// </summary>
    long m_OldGold;
    long m_OldPlayPoint;
    long m_OldExp;
    long m_OldLevel;

    public GameObject detailRoot;
    public GameObject simpleRoot;

    public ParticleMoveTarget2 expMoveEffect;
    public ParticleMoveTarget2 goldMoveEffect;
    public GameObject goldUpRoot;
    public Text goldUpPercent;

    /// <summary>
    /// Running counter tweens, kept so a new animated change can kill the old counter first and
    /// avoid two tweens writing the same labels.
    /// </summary>
    Tweener m_GoldTweener;
    Tweener m_PlayPointTweener;
    /// <summary>
    /// Layout last passed to SetActive; it defaults to Detail, the enum's first member.
    /// </summary>
    Show m_Show;
    /// <summary>
    /// Placeholder text shown until user data arrives.
    /// </summary>
    void Awake()
    {
        m_Gold.text = "0";
        simpleGold.text = "0";
        m_Level.text = "1";
        simpleLevel.text = "1";
    }

    public void SetName(string name)
    {
        m_UserName.text = name;
    }

    /// <summary>
    /// Without animation, this writes both labels. With animation and a changed level, it punches
    /// each label upward and types in the new number over 3s, starting after 1.2s; an unchanged
    /// level leaves the labels alone.
    /// </summary>
    public void SetLevel(long level, bool isAnimPlay = false)
    {
        if (isAnimPlay == false)
        {
            m_Level.text = level.ToString();
            simpleLevel.text = level.ToString();
        }
        else
        {
            if (m_OldLevel != level)
            {
                // Stops earlier tweens on the label's transform so repeated level changes don't
                // stack punches.
                m_Level.transform.DOKill();
                m_Level.transform.DOPunchPosition(Vector3.up * 10f, .15f, 10, 1).SetLoops(5);
                m_Level.DOText(level.ToString(), 3f).SetDelay(1.2f);

                simpleLevel.transform.DOKill();
                simpleLevel.transform.DOPunchPosition(Vector3.up * 10f, .15f, 10, 1).SetLoops(5);
                simpleLevel.DOText(level.ToString(), 3f).SetDelay(1.2f);
            }


        }
        // Stored on every path, so the next SetUser compares against it. SetUser calls this after
        // SetExp, so its level-up check still sees the previous level.
        m_OldLevel = level;
    }
    /// <summary>
    /// On an animated change, this punches the labels and icons, then counts from the old value to
    /// the new one. For example, 1,000 to 1,500 runs over 1s with OutBack easing, which overshoots
    /// before settling, so the text can briefly read above 1,500.
    /// </summary>
    public void SetGold(long gold, bool isAnimPlay = false)
    {
        if (isAnimPlay == false)
        {
            m_Gold.text = gold.GetComma();
            simpleGold.text = gold.GetComma();
        }
        else
        {
            if (m_OldGold != gold)
            {
                m_Gold.transform.DORestart();
                m_Gold.transform.DOKill();
                m_Gold.transform.DOPunchPosition(Vector3.up * 10f, .2f, 10, 1).SetLoops(4);

                simpleGold.transform.DORestart();
                simpleGold.transform.DOKill();
                simpleGold.transform.DOPunchPosition(Vector3.up * 10f, .2f, 10, 1).SetLoops(4);

                goldIcon.DORestart();
                goldIcon.DOKill();
                goldIcon.DOPunchScale(Vector3.one * 0.3f, 0.15f, 10, 1f).SetLoops(4);

                simpleGoldIcon.DORestart();
                simpleGoldIcon.DOKill();
                simpleGoldIcon.DOPunchScale(Vector3.one * 0.3f, 0.15f, 10, 1f).SetLoops(4);


                // Kills any counter still running so only the newest one writes to the labels.
                if (m_GoldTweener != null)
                {
                    m_GoldTweener.Kill();
                    m_GoldTweener = null;
                }
                // Each tween value is truncated to a long before comma formatting, so the labels
                // show whole numbers.
                m_GoldTweener = DOVirtual.Float(m_OldGold, gold, 1f, (value) =>
                {
                    m_Gold.text = ((long)value).GetComma();
                    simpleGold.text = ((long)value).GetComma();
                }).SetEase(Ease.OutBack);

                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_getgold");
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_goldmove");
            }
            else
            {
                // An animated call with an unchanged amount still rewrites the text, with no
                // effects.
                m_Gold.text = gold.GetComma();
                simpleGold.text = gold.GetComma();
            }
        }

        m_OldGold = gold;
    }

    /// <summary>
    /// Updates only the simple layout's label. An animated change counts linearly over 0.5s. An
    /// animated call with the same value does not rewrite the text.
    /// </summary>
    public void SetStagePlayPoint(long playPoint, bool isAnimPlay = false)
    {
        if (isAnimPlay == false)
        {
            simpleStagePlayPoint.text = playPoint.GetComma();
        }
        else
        {
            if (m_OldPlayPoint != playPoint)
            {
                if (m_PlayPointTweener != null)
                {
                    m_PlayPointTweener.Kill();
                    m_PlayPointTweener = null;
                }
                m_PlayPointTweener = DOVirtual.Float(m_OldPlayPoint, playPoint, 0.5f, (value) =>
                {
                    simpleStagePlayPoint.text = ((long)value).GetComma();
                }).SetEase(Ease.Linear);

                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_getgold");
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_goldmove");
            }
        }

        m_OldPlayPoint = playPoint;
    }

    /// <summary>
    /// Private; it is reached only through SetUser, which supplies maxExp from the level table.
    /// </summary>
    void SetExp(long curExp, long maxExp, bool isAnimPlay, bool isLevelUp)
    {
        // Returning here avoids dividing by zero, and m_OldExp is left unchanged.
        if (maxExp == 0)
            return;

        // Fill ratio, e.g. 30 of 120 gives 0.25.
        float amount = (float)curExp / (float)maxExp;
        if (isAnimPlay == false)
        {
            m_ExpGauage.fillAmount = amount;
            simpleExpGauage.fillAmount = amount;
        }
        else
        {
            if (curExp != m_OldExp)
            {
                // Both branches punch the exp icons the same way; they differ only in how the
                // gauge moves.
                if (isLevelUp == false)
                {
                    expIcon.DORestart();
                    expIcon.DOKill();
                    expIcon.DOPunchScale(Vector3.one * 0.3f, 0.15f, 10, 1f).SetLoops(4);

                    simpleExpIcon.DORestart();
                    simpleExpIcon.DOKill();
                    simpleExpIcon.DOPunchScale(Vector3.one * 0.3f, 0.15f, 10, 1f).SetLoops(4);

                    m_ExpGauage.DOFillAmount(amount, 0.5f);
                    simpleExpGauage.DOFillAmount(amount, 0.5f);
                }
                else
                {
                    expIcon.DORestart();
                    expIcon.DOKill();
                    expIcon.DOPunchScale(Vector3.one * 0.3f, 0.15f, 10, 1f).SetLoops(4);

                    simpleExpIcon.DORestart();
                    simpleExpIcon.DOKill();
                    simpleExpIcon.DOPunchScale(Vector3.one * 0.3f, 0.15f, 10, 1f).SetLoops(4);

                    // Image clamps fillAmount to 0–1, so a positive maxExp target shows the gauge
                    // full. At 0.5s it snaps to empty, and from 0.8s it fills to the new ratio
                    // over 0.5s.
                    m_ExpGauage.DOFillAmount(maxExp, 0.5f);
                    simpleExpGauage.DOFillAmount(maxExp, 0.5f);

                    m_ExpGauage.DOFillAmount(0, 0).SetDelay(0.5f);
                    simpleExpGauage.DOFillAmount(0, 0).SetDelay(0.5f);

                    m_ExpGauage.DOFillAmount(amount, 0.5f).SetDelay(0.8f);
                    simpleExpGauage.DOFillAmount(amount, 0.5f).SetDelay(0.8f);
                }

            }
        }
        m_OldExp = curExp;
    }

    /// <summary>
    /// Order matters: the level-up flag is worked out before SetLevel overwrites m_OldLevel. If the
    /// level table has no entry for the level, the gauge is left untouched.
    /// </summary>
    public void SetUser(User user, bool isAnimPlay = false)
    {
        SetName(user.info.UserName);
        SetStagePlayPoint(user.stagePlay.playPoint, isAnimPlay);
        SetGold(user.info.Gold, isAnimPlay);

        var level = SingletonMonoBehaviour<TableManager>.Instance.GetLevel(user.info.Level);
        if (level != null)
        {
            bool isLevelUp = false;
            if (m_OldLevel < user.info.Level)
            {
                isLevelUp = true;
            }
            SetExp(user.info.Exp, level.NeedExp, isAnimPlay, isLevelUp);
        }
        SetLevel(user.info.Level, isAnimPlay);

        // The picture is requested through ResourceManager with the target Image, while the flag
        // sprite is fetched and assigned right away.
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(m_UserImage, user.info.Image);
        m_Flag.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetFlag(user.info.Country);
    }

    /// <summary>
    /// Shows the gold bonus badge only when the inventory bonus is above 0. For example, 0.257
    /// shows "+ 25%" because of FloorToInt. A zero bonus leaves the badge as it was.
    /// </summary>
    public void SetGoldUp()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        if (user.inventory.GetGoldUp() > 0f)
        {
            goldUpRoot.SetActive(true);
            goldUpPercent.text = "+ " + Mathf.FloorToInt(user.inventory.GetGoldUp() * 100f) + "%";
            // Restarts every DOTweenAnimation under the badge so its intro plays again each time
            // it is shown.
            var anims = goldUpRoot.GetComponentsInChildren<DOTweenAnimation>();
            if (anims != null)
            {
                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].DORestart();
                }
            }
        }
    }

    #region UIEvent
    public void OnProfileClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIProfile));
    }
    public void OnOptionClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIOption));
    }

    /// <summary>
    /// Does not open a view; it switches the bottom bar to its shop category.
    /// </summary>
    public void OnGoldShopClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
    }
    #endregion


    /// <summary>
    /// Detail does not change goldUpRoot, so a badge hidden by Simple stays hidden. AllHide is
    /// still stored in m_Show, and the position getters then fall back to the detail icons.
    /// </summary>
    public void SetActive(Show show)
    {
        if (show == Show.Detail)
        {
            gameObject.SetActive(true);
            detailRoot.SetActive(true);
            simpleRoot.SetActive(false);
        }
        else if (show == Show.Simple)
        {
            gameObject.SetActive(true);
            detailRoot.SetActive(false);
            simpleRoot.SetActive(true);
            goldUpRoot.SetActive(false);
        }
        else if (show == Show.AllHide)
        {
            gameObject.SetActive(false);
        }
        m_Show = show;
    }

    /// <summary>
    /// Target for the flying gold particles, chosen from the layout the player currently sees.
    /// </summary>
    Vector3 GetGoldPos()
    {
        if (m_Show == Show.Simple)
        {
            return simpleGoldIcon.position;
        }
        else
        {
            return goldIcon.position;
        }
    }

    Vector3 GetExpPos()
    {
        if (m_Show == Show.Simple)
        {
            return simpleExpIcon.position;
        }
        else
        {
            return expIcon.position;
        }
    }

    /// <summary>
    /// Picks the particle count from the amount: under 25 gives 3, under 50 gives 5, and anything
    /// else gives 10, so 40 exp gives 5.
    /// </summary>
    public void ShowExpMove(long getTotalExp, Vector3 curPos)
    {
        //1프레임당 나오는 갯수
        int particleCount = 0;
        if (getTotalExp < 25)
        {
            particleCount = 3;
        }
        else if (getTotalExp < 50)
        {
            particleCount = 5;
        }
        else
        {
            particleCount = 10;
        }

        var endPos = GetExpPos();
        expMoveEffect.StartEffect(particleCount, getTotalExp, curPos, endPos);
    }
    /// <summary>
    /// Called when the exp particles reach the bar. It refreshes the bar through UIViewManager's
    /// Top with animation, so effects play only for values that differ from the stored ones.
    /// </summary>
    public void OnExpMoveCollisionEnter()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetUser(user, true);
    }
    /// <summary>
    /// Bands: under 50 gives 5, under 100 gives 10, under 500 gives 15, and anything else gives 20,
    /// so 250 gold gives 15.
    /// </summary>
    public void ShowGoldMove(long getTotalGold, Vector3 curPos)
    {
        //1프레임당 나오는 갯수
        int particleCount = 0;
        if (getTotalGold < 50)
        {
            particleCount = 5;
        }
        else if (getTotalGold < 100)
        {
            particleCount = 10;
        }
        else if (getTotalGold < 500)
        {
            particleCount = 15;
        }
        else
        {
            particleCount = 20;
        }

        var endPos = GetGoldPos();
        goldMoveEffect.StartEffect(particleCount, getTotalGold, curPos, endPos);
    }
    public void OnGoldMoveCollisionEnter()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetUser(user, true);
    }
}
