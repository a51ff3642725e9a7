/*
 * Fills a two-player top bar with each player's name and picture, and hides their turn markers.
 * SetMe and SetOpponet pass a UserInfo to the matching UIUserInfo panel's Set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ExtensionMethods;
using System;

public class UITwoPlayerTop : MonoBehaviour
{
    public UIUserInfo me;
    public UIUserInfo opponet;

    [Serializable]
    public class UIUserInfo
    {
        public Text userName;
        public Image userImage;

        public UIGameTimer timer;
        public GameObject turn;

        public void Set(UserInfo info)
        {
            userName.text = info.UserName;
            SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(userImage, info.Image);

            // Every Set hides the turn marker, so setting a player again clears any turn shown
            // before.
            turn.gameObject.SetActive(false);
        }
    }

    public void SetMe(UserInfo info)
    {
        me.Set(info);
    }

    public void SetOpponet(UserInfo info)
    {
        opponet.Set(info);
    }
}
