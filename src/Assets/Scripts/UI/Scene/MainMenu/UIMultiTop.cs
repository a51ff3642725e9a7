/*
 * Fills the top bar of a multiplayer match with each player's name, level, experience gauge,
 * picture and flag, plus a comma-formatted total fee label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMultiTop : MonoBehaviour
{
    [System.Serializable]
    public class UIUserInfo
    {
        public Text userName;
        public Text level;
        public Image expGauage;
        public Image userImage;
        public Image flag;
        public UIGameTimer timer;
        public GameObject turn;

        /// <summary>
        /// The gauge fill is Exp over the level's NeedExp; for example, 30 of 120 gives 0.25. With
        /// no level row, the gauge keeps its previous fill. The turn marker is always hidden here.
        /// </summary>
        public void Set(UserInfo info)
        {
			userName.text = info.UserName;
			level.text = info.Level.ToString();
			LevelTable levelTable = SingletonMonoBehaviour<TableManager>.Instance.GetLevel(info.Level);
            if (levelTable != null)
            {
				expGauage.fillAmount = (float)info.Exp / (float)levelTable.NeedExp;
            }
			SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(userImage, info.Image);
			flag.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetFlag(info.Country);
			turn.SetActive(false);
        }
    }

    public UIUserInfo me;
    public UIUserInfo opponet;
    public Text totalFee;

    public void SetMe(UserInfo info)
    {
        me.Set(info);
    }

    public void SetOpponet(UserInfo info)
    {
        opponet.Set(info);
    }

    public void SetTotalFee(long fee)
    {
        totalFee.text = UtilString.GetComma(fee);
    }
}
