/*
 * Builds a reward roulette from a Resources prefab and spins it to a random item from 1 to 17. It
 * sets that item's gold count from the roulette table, then reveals the result and later its
 * buttons once the base class's spin ends. create must come first, since it sets up the instance
 * and stores the double-reward handler in a static field. run starts a spin, and the button
 * handlers cover a rewarded-video retry, the double reward and closing the lobby roulette view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameRoulette : UIRoulette {
    [SerializeField]
    private GameObject m_arrow;
    public GameObject resultRoot;
    public GameObject resultBigWin;
    public GameObject resultBigWinEffect;
    public Text resultGold;
    public GameObject buttonRoot;
    public GameObject buttonAd;
    public Button buttonX2;
    /// <summary>
    /// Static, so every instance shares it, and each create call replaces the handler set by the
    /// one before.
    /// </summary>
    private static System.Action OnX2;
    public static UIGameRoulette create( GameObject parent, System.Action callback, System.Action x2Callback)
    {
        UIGameRoulette.OnX2 = x2Callback;
        GameObject rouletteObject = Instantiate(Resources.Load("Roulette/Prefab/UIGameRoulette"), Vector3.zero, Quaternion.identity) as GameObject;
        rouletteObject.transform.SetParent(parent.transform);
        rouletteObject.transform.localScale = Vector3.one;
        UIGameRoulette result = rouletteObject.GetComponent<UIGameRoulette>();
        // These 17 ids match the range run draws from, so every pick has a slot on the wheel.
        List<int> itemIds = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 };
        result.initialize(itemIds, callback);

        return result;
    }

    private int m_pickNum = 1;
    public int pickNum
    {
        get
        {
            return m_pickNum;
        }
    }

    public override void initialize(List<int> itemIds, System.Action callback)
    {
        base.initialize(itemIds, callback);

        m_arrow.SetActive(false);
        resultRoot.SetActive(false);
        resultBigWin.SetActive(false);
        buttonRoot.SetActive(false);
        // Undoes the lock OnX2Click sets, so a reinitialized wheel can be doubled again.
        buttonX2.interactable = true;
    }

    public void run()
    {
        // The integer Random.Range excludes its upper bound, so this yields 1 to 17.
        m_pickNum = Random.Range(1, 18);
        RouletteTable rt = TableManager.Instance.GetRoulette(m_pickNum);
        
        // The gold text is set before the spin starts and stays hidden until CoResult shows
        // resultRoot.
        resultGold.text = rt.Count.ToString();

        m_arrow.SetActive(true);
        this.run(m_pickNum, () => {
            // The result display starts first, then m_callback from the base class runs, both only
            // after the spin has finished.
            base.StartCoroutine(CoResult(rt.Count));

            if (null != m_callback)
            {
                m_callback();
            }
        });
    }

    System.Collections.IEnumerator CoResult(int score)
    {
        // Strictly greater, so a count of 15000 shows the big-win banner and effect while exactly
        // 10000 does not.
        if (10000 < score)
        {
            resultBigWin.SetActive(true);
            resultBigWinEffect.SetActive(true);
        }
        resultRoot.SetActive(true);

        yield return new WaitForSeconds(2.0f);

        buttonRoot.SetActive(true);

        yield return new WaitForSeconds(2.0f);

        yield return null;
    }

    public void OnRetry()
    {
        if (AdMobManager.Instance.IsRewardVideoLoaded())
        {
            AdMobManager.Instance.ShowRewardVideo((success) =>
            {
                if (success)
                {
                    //보상영상끝남.
                }
                else
                {
                    //보상 영상 에러.
                    UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                }
            }, "roulette_retry");
        }
        else
        {
            //광고를 로딩하지 못했습니다.
            AdMobManager.Instance.ShowRewardVideoError();
        }
    }

    public void OnX2Click()
    {
        // Locked before the handler runs so a second tap cannot claim the double reward again;
        // initialize unlocks it.
        buttonX2.interactable = false;

        if (null != UIGameRoulette.OnX2)
        {
            UIGameRoulette.OnX2();
        }
    }
    public void OnExitClick()
    {
        // Does nothing when no lobby roulette view is currently open.
        var roulette = (UILobbyRoulette)UIViewManager.Instance.Find(typeof(UILobbyRoulette));
        if (roulette != null)
        {
            UIViewManager.Instance.RemoveView(roulette);
        }
    }
}
