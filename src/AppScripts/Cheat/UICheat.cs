using BackEnd;
using static Shop;
using UnityEngine;

public class UICheat : MonoBehaviour
{
    int m_scoreWin = 1;

    public void OnGoldClick()
    {
    }

    public void OnItemClick()
    {
    }

    public void OnStageClick()
    {
    }

    public void OnLevelUp()
    {
    }

    public void OnCoolReset()
    {
    }

    public void OnRankingAddScore()
    {
        var user = SingletonMonoBehaviour<AppManager>.Instance.User;

        var controller = SingletonMonoBehaviour<AppManager>.Instance.eventDayMultiRankingController;

        // Unity's integer Random.Range excludes its upper bound, so the first argument is 1 or 2
        // and the second is 0, 1 or 2.
        long score = EventDayMulti.GetScore(1 + UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0, 3));

        // Adds one random entry: a string from "0" to "9", a generated name, an integer from 4 to
        // 29, and the score computed above.
        controller.AddScore(UnityEngine.Random.Range(0, 10).ToString(), UtilGen.Name(),
                UnityEngine.Random.Range(4, 30),
                "world",
                string.Empty, score);
    }



}
