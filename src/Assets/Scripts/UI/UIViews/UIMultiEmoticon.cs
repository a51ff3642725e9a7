/*
 * An emoticon panel for multiplayer. Init binds each deck button to an emoticon id from
 * TableManager's list, sets its sprite, keeps the UIMultiPlay, and shows the toggle button with
 * the deck closed. Clicking a deck item passes the id to the play object's OnEmoticonChanged
 * callback. OnActiveClick toggles the deck and replays its tweens, and Update closes the deck on
 * any key press while no UI object is selected. ShowMe and ShowOpponet show an id in their own
 * slot and replay that slot's tweens.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiEmoticon : MonoBehaviour
{
    [System.Serializable]
    public class EmoDeckItem
    {
        public Button button;
        public Image icon;

    }
    [System.Serializable]
    public class EmoShow
    {
        public GameObject root;
        public Image icon;
    }

    public EmoShow me;
    public EmoShow opponet;

    public GameObject emoBtn;
    public GameObject emoDeck;
    public List<EmoDeckItem> deckItems;



    UIMultiPlay m_multiPlay;

    public void Init(UIMultiPlay multiPlay)
    {
        List<EmoticonTable> emoticons = SingletonMonoBehaviour<TableManager>.Instance.GetEmoticons();
        // The loop runs over deck slots, not emoticons, so the table list needs at least
        // deckItems.Count entries. For example, 8 slots take the first 8 emoticons in order.
        for (int i = 0; i < deckItems.Count; i++)
        {
            int emoId = emoticons[i].id; /// 이렇게 이쓰는 이유는 c#에서 참조 주소 문제 루프는 클로져라 외부 값에 접근 할수 없음 새로운 임시 지역 변수를 통해서 값을 넘긴다.
            // Old listeners are removed first, so calling Init again does not stack handlers and
            // one click fires once.
            deckItems[i].button.onClick.RemoveAllListeners();
            deckItems[i].button.onClick.AddListener(
                () =>
                {
                    OnIconClick(emoId);
                }
                );
            deckItems[i].icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(emoticons[i].iconName);
        }
        // OnIconClick dereferences this field, so Init must run before any deck button is clicked.
        m_multiPlay = multiPlay;
        emoBtn.SetActive(true);
        emoDeck.SetActive(false);
    }

    void OnIconClick(int id)
    {
        m_multiPlay.OnEmoticonChanged?.Invoke(id);
    }

    public void OnActiveClick()
    {

        if (!emoDeck.activeSelf)
        {
            emoDeck.SetActive(true);
            DOTweenAnimation[] animations = emoDeck.GetComponentsInChildren<DOTweenAnimation>();
            if (animations != null)
            {
                foreach (var item in animations)
                {
                    // Restarting and then playing forward replays each tween from its start every
                    // time the deck opens.
                    item.DORestart();
                    item.DOPlayForward();
                }
            }
        }
        else
        {
            emoDeck.SetActive(false);
        }
    }


    void Update()
    {
        if (Input.anyKeyDown && UnityEngine.EventSystems.EventSystem.current != null)
        {
            // 아무키나 다 입력 받을때 ui에 포커스가 되지 않았을때로 구분합니다.
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
            {
                // Input.anyKeyDown also counts mouse buttons, so a click that leaves no UI object
                // selected closes an open deck.
                if (emoDeck.activeSelf)
                    emoDeck.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 나의 이모티콘
    /// </summary>
    /// <param name="id"></param>
    public void ShowMe(int id)
    {
        EmoticonTable table = SingletonMonoBehaviour<TableManager>.Instance.GetEmoticon(id);
        // If the id is unknown, the previous sprite stays, but the slot is still shown and
        // animated.
        if (table != null)
        {
            me.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(table.iconName);
        }
        me.root.SetActive(true);

        DOTweenAnimation[] animations = me.root.GetComponentsInChildren<DOTweenAnimation>();
        if (animations != null)
        {
            foreach (var item in animations)
            {
                item.DORestart();
                item.DOPlayForward();
            }
        }

    }

    /// <summary>
    /// 상대방 이모티콘
    /// </summary>
    /// <param name="id"></param>
    public void ShowOpponet(int id)
    {
        // An unknown id is handled as in ShowMe: the old sprite stays and the slot still animates.
        EmoticonTable table = SingletonMonoBehaviour<TableManager>.Instance.GetEmoticon(id);
        if (table != null)
        {
            opponet.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(table.iconName);
        }
        opponet.root.SetActive(true);
        DOTweenAnimation[] animations = opponet.root.GetComponentsInChildren<DOTweenAnimation>();
        if (animations != null)
        {
            foreach (var item in animations)
            {
                item.DORestart();
                item.DOPlayForward();
            }
        }
    }
}
