/*
 * Hosts the lobby roulette: the first ShowView creates a UIGameRoulette under this object and
 * wires its spin and double callbacks, HideView destroys it, and RemoveView clears the first-show
 * flag so a later show builds a new one. A spin grants the gold of the picked table row; the
 * double callback grants the same amount again after a rewarded video and saves.
 */
using UnityEngine;

public class UILobbyRoulette : UIView
{
    private UIGameRoulette m_Roulette;

    /// <summary>
    /// Makes ShowView build the roulette only once until RemoveView resets this flag.
    /// </summary>
    private bool m_FirstShow = false;

    public override void ShowView()
    {
        if (m_FirstShow == false)
        {
            gameObject.SetActive(true);

            m_Roulette = UIGameRoulette.create(gameObject, OnRullet, OnX2);

            m_FirstShow = true;
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);

        // Destroying the roulette and nulling the field keeps a later OnRullet or OnX2 from using
        // a destroyed object reference.
        if (m_Roulette != null)
        {
            GameObject.Destroy(m_Roulette.gameObject);

            m_Roulette = null;
        }
    }

    public override void RemoveView()
    {
        m_FirstShow = false;
    }

    #region ContentButton Event

    void OnRullet()
    {
        // The roulette reports the picked slot; its RouletteTable row gives the reward, and only
        // gold rewards add anything.
        int pickNum = m_Roulette.pickNum;

        RouletteTable table = TableManager.Instance.GetRoulette(pickNum);
        if (table != null)
        {
            if (table.RewardType == ItemType.Gold)
            {
                User user = AppManager.Instance.User;
                user.info.Gold += table.Count;

                UIViewManager.Instance.Top.SetGold(user.info.Gold, true);
            }
        }
    }

    void OnX2()
    {
        if(AdMobManager.Instance.IsRewardVideoLoaded())
        {
            AdMobManager.Instance.ShowRewardVideo((success)=> {

                if (success)
                {
                    int pickNum = m_Roulette.pickNum;

                    RouletteTable table = TableManager.Instance.GetRoulette(pickNum);
                    if (table != null)
                    {
                        if (table.RewardType == ItemType.Gold)
                        {
                            User user = AppManager.Instance.User;
                            // After a successful video the picked row's Count is added a second
                            // time, for example 50 + 50 = 100 gold in total, and this path saves
                            // local data.
                            user.info.Gold += table.Count;

                            UIViewManager.Instance.Top.SetGold(user.info.Gold, true);

                            // local save
                            AppManager.Instance.SaveLocalData();
                        }
                    }
                }

            }, "lobby_roulette_x2");
        }
        else
        {
            AdMobManager.Instance.ShowRewardVideoError();
        }
    }

    #endregion
}
