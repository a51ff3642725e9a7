/*
 * Runs the box opening screen: ShowView opens the box through the user's shop, grants every picked
 * item or gold and saves, then a chest animation reveals the picks one at a time. A MonsterLove
 * state machine drives the sequence; each reveal state fills the detail card with ShowItemDetail
 * and advances m_PickedIndex, OpenEnd waits for OnOkClick between cards, and Result shows a pooled
 * summary grid when more than one item was picked, plus the exit buttons. InitView must run before
 * ShowView, since it creates the state machine and the result pool. Tutorial steps advance at
 * several points, and Update restores the box light once no tutorial is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using MonsterLove.StateMachine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using BackEnd;
using static Shop;
using DG.Tweening;

public class UIBoxOpen : UIView
{
    StateMachine<State> m_Fsm;
    /// <summary>
    /// Flow is Idle, OpenStart1, then OpenEnd, with OpenStart2 and OpenEnd repeating for each
    /// further pick, and finally Result; the runner calls methods named after a state with an
    /// _Enter suffix, running the IEnumerator ones as coroutines.
    /// </summary>
    private enum State
    {
        Idle,
        OpenStart1,
        OpenStart2,
        OpenEnd,
        Result,
    }

    public UIBoxOpenShowItem showItem;
    [SerializeField]
    Animator m_ItemAnimator;
    [SerializeField]
    Animator m_BoxAnimator;
    [SerializeField]
    Renderer m_BoxRenderer;
    [SerializeField]
    Text m_RemainCount;
    /// <summary>
    /// Picks from the last ShowView; m_PickedIndex is the next one to reveal and m_RemainCardCount
    /// the number still hidden, shown in m_RemainCount.
    /// </summary>
    List<PickItem> m_PickedItems;
    int m_RewardGold;
    int m_PickedIndex;

    int m_BoxId;
    int m_RemainCardCount;

    public GameObject oneButtonRoot;
    public GameObject twoButtonRoot;

    public GameObject effect01;
    public GameObject notice01;

    public Light boxLight;

    public GameObject resultRoot;
    public GameObject resultPrefab;
    public Transform resultListParent;
    private PoolContainer m_ResultItemPool;
    /// <summary>
    /// Pooled result entries spawned by SetResultItems; ShowView returns them all to
    /// m_ResultItemPool before the next opening.
    /// </summary>
    private List<GameObject> m_ResultItems = new List<GameObject>();
    public GameObject tapScreen;

    private ItemBox m_ItemBox;

    /// <summary>
    /// Selects the two-button layout in Result when a completed item is among the picks.
    /// </summary>
    private bool m_LinkEquip = false;

    public override void InitView()
    {
        var runner = GetComponent<StateMachineRunner>();
        if (runner == null)
        {
            runner = gameObject.AddComponent<StateMachineRunner>();
        }
        m_Fsm = runner.Initialize<State>(this);

        m_ResultItemPool = PoolContainer.CreatePool("ResultItem", gameObject, resultPrefab, transform, 10);

        m_Fsm.ChangeState(State.Idle);
    }

    /// <summary>
    /// Resets state left by the previous opening before reading the message: hides the tap prompt
    /// and result grid, relights the box and despawns old result entries.
    /// </summary>
    public override void ShowView()
    {
        tapScreen.SetActive(false);

        if(boxLight.enabled == false)
        {
            boxLight.enabled = true;
        }

        resultRoot.SetActive(false);
        for (int i = 0; i < m_ResultItems.Count; ++i)
        {
            m_ResultItemPool.Despawn(m_ResultItems[i].GetComponent<IPoolObject>());
        }
        m_ResultItems.Clear();

        gameObject.SetActive(true);
        showItem.gameObject.SetActive(false);
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        // "box_id" is read unconditionally, while "piece_count" defaults to 1 and "link_equip" to
        // true when absent.
        m_BoxId = (int)InMessage["box_id"];
        int pieceCount = 1;
        if(InMessage.ContainsKey("piece_count"))
        {
            pieceCount = (int)InMessage["piece_count"];
        }

        if(InMessage.ContainsKey("link_equip"))
        {
            m_LinkEquip = (bool)InMessage["link_equip"];
        } else
        {
            m_LinkEquip = true;
        }
        
        m_ItemBox = user.shop.GetBox(m_BoxId);

        // Assigning to sharedMaterial changes the material used by every renderer that shares it,
        // not only this box.
        m_BoxRenderer.sharedMaterial.mainTexture = SingletonMonoBehaviour<ResourceManager>.Instance.GetBoxTexture(m_ItemBox.BoxTable.resourceName);
        if (user.history.openBoxCount == 0) //첫 박스. 1개 보유 미션
        {
            // The very first opening tries OpenBoxInOwn and, if that yields nothing, falls back to
            // a normal opening of exactly one pick, ignoring pieceCount.
            m_PickedItems = user.shop.OpenBoxInOwn(m_BoxId, user);
            if(m_PickedItems.Count == 0)
            {
                m_PickedItems = user.shop.OpenBox(m_BoxId, user, 1);
            }
        }
        else
        {
            m_PickedItems = user.shop.OpenBox(m_BoxId, user, pieceCount);
        }

        // Incremented after picking, so the first-opening branch above runs only while
        // openBoxCount is still zero.
        user.history.openBoxCount++;

        m_RemainCardCount = m_PickedItems.Count;
        m_PickedIndex = 0;
        m_RewardGold = 0;

        m_RemainCount.text = m_RemainCardCount.ToString();

        // Rewards are granted and saved here, before any animation plays, so ShowItemDetail finds
        // each item already in the inventory and the gold already added; pick types other than
        // Item and Gold are not granted.
        for (int i = 0; i < m_PickedItems.Count; ++i)
        {
            if (m_PickedItems[i].itemType == ItemType.Item)
            {
                user.inventory.AddItem(m_PickedItems[i].id, m_PickedItems[i].receiveCount);
            }
            else if (m_PickedItems[i].itemType == ItemType.Gold)
            {
                user.info.Gold += m_PickedItems[i].receiveCount;
            }
        }

        SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData(null);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_boxdown", 1f);

        oneButtonRoot.SetActive(false);
        twoButtonRoot.SetActive(false);
        effect01.SetActive(false);
        notice01.SetActive(false);

        m_ItemAnimator.gameObject.SetActive(false);
        m_Fsm.ChangeState(State.OpenStart1);
    }


    public override void HideView()
    {
        gameObject.SetActive(false);
    }
    public override void RemoveView()
    {
        if(SingletonMonoBehaviour<TutorialManager>.Instance.IsOpenBox())
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState(TutorialManager.State.TutorialEnd);
        }
    }

    /// <summary>
    /// Advances only between cards: more than one pick, picks left, and the machine resting in
    /// OpenEnd, so taps during a reveal are ignored. With three picks, OpenStart1 reveals index 0;
    /// two taps reveal indices 1 and 2, after which OpenEnd sees 3 &lt;= 3 and moves to Result.
    /// </summary>
    public void OnOkClick()
    {
        if(m_PickedItems.Count > 1 && m_PickedIndex < m_PickedItems.Count && m_Fsm.State == State.OpenEnd)
        {
            m_Fsm.ChangeState(State.OpenStart2);
        }
    }
    

    /// <summary>
    /// After a 0.5 second pause the card is filled before it becomes visible, the index and
    /// remaining count advance and the box opens; the remaining label updates 0.7 seconds later, as
    /// the card appears. OpenEnd follows only once the box animator reaches "Chest_idle02".
    /// </summary>
    IEnumerator OpenStart1_Enter()
    {
        yield return new WaitForSeconds(0.5f);

        ShowItemDetail(m_PickedItems[m_PickedIndex]);

        m_RemainCardCount--;
        m_PickedIndex++;
        showItem.gameObject.SetActive(false);
        m_BoxAnimator.SetTrigger("Open");
        m_ItemAnimator.gameObject.SetActive(true);


        yield return new WaitForSeconds(0.2f);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_boxopen1", 1f);
        showItem.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        m_RemainCount.text = m_RemainCardCount.ToString();

        yield return new WaitUntil(() => m_BoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("Chest_idle02"));

        m_Fsm.ChangeState(State.OpenEnd);
        yield return null;
    }

    /// <summary>
    /// Later reveals close the box first: if it rests in "Chest_idle02" the Lock trigger is set,
    /// and the Open trigger waits until the animator reaches "Chest_idle01", so the box reopens
    /// from the closed state.
    /// </summary>
    IEnumerator OpenStart2_Enter()
    {
        ShowItemDetail(m_PickedItems[m_PickedIndex]);

        m_RemainCardCount--;
        m_PickedIndex++;
        showItem.gameObject.SetActive(false);

        if (m_BoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("Chest_idle02"))
        {
            m_BoxAnimator.SetTrigger("Lock");
        }                

        yield return new WaitUntil(() => m_BoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("Chest_idle01"));
        m_BoxAnimator.SetTrigger("Open");
        m_ItemAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_boxopen2", 1f);
        showItem.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        m_RemainCount.text = m_RemainCardCount.ToString();

        yield return new WaitUntil(() => m_BoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("Chest_idle02"));
        m_Fsm.ChangeState(State.OpenEnd);
        yield return null;
    }

    /// <summary>
    /// Once every pick is revealed this moves straight on to Result; otherwise it shows the tap
    /// prompt and waits for OnOkClick.
    /// </summary>
    void OpenEnd_Enter()
    {
        if (m_PickedItems.Count <= m_PickedIndex)
        {
            m_Fsm.ChangeState(State.Result);
        } else
        {
            tapScreen.SetActive(true);
        }
    }

    /// <summary>
    /// With one pick the revealed card stays on screen and only the 1 second wait runs; with
    /// several, the card is replaced by the summary grid first.
    /// </summary>
    IEnumerator Result_Enter()
    {
        if(m_PickedItems.Count > 1)
        {
            yield return new WaitForSeconds(0.5f);
            resultRoot.SetActive(true);
            showItem.gameObject.SetActive(false);
            SetResultItems(m_PickedItems);
        }
        
        yield return new WaitForSeconds(1f);


        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        bool isExistComplete = false;
        // A pick counts as completed only when its owned piece count equals the item table's Piece
        // exactly; with m_LinkEquip that shows the two-button layout, otherwise the single button.
        for(int i = 0; i < m_PickedItems.Count; ++i)
        {
            Item item = user.inventory.GetItem(m_PickedItems[i].id);            
            if(item != null && item.Piece == item.ItemTable.Piece)
            {
                isExistComplete = true;
                break;
            }
        }

        if(isExistComplete)
        {
            if(m_LinkEquip)
            {
                twoButtonRoot.SetActive(true);
            } else
            {
                oneButtonRoot.SetActive(true);
            }
        } else
        {
            oneButtonRoot.SetActive(true);
        }

        // During the shop or box-opening tutorial the tutorial moves to its piece step and the box
        // light is turned off; Update turns it back on once no tutorial is in progress.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.IsShop() || SingletonMonoBehaviour<TutorialManager>.Instance.IsOpenBox())
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState(TutorialManager.State.OpenBoxGetPiece);
            boxLight.enabled = false;
        }
        yield return null;
    }

    public void ShowItemDetail(PickItem pickItem)
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        if(pickItem.itemType == ItemType.Item)
        {
            var ownItem = user.inventory.GetItem(pickItem.id);

            showItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(ownItem.ItemTable.IconName);
            showItem.name.text = UtilLocal.Get(ownItem.ItemTable.ItemName);
            showItem.bigName.text = UtilLocal.Get(ownItem.ItemTable.ItemName);
            showItem.curPiece.text = "x " + pickItem.receiveCount;
            showItem.SetQuality(pickItem.quality);

            showItem.comp.SetActive(false);
            effect01.SetActive(false);

            // The gauge starts at oldCount and, after a 1.5 second delay, tweens linearly to
            // oldCount + 1 over 0.15 seconds. With oldCount 4 and Piece 5 it shows 4/5 at 0.8
            // fill, and once the truncated value reaches 5 it shows 5/5, the complete marker and
            // effect01.
            showItem.compCount.text = pickItem.oldCount + "/" + ownItem.ItemTable.Piece;
            showItem.compGauage.fillAmount = (float)pickItem.oldCount / (float)ownItem.ItemTable.Piece;
            DOVirtual.Float(pickItem.oldCount, (float)pickItem.oldCount + 1, 0.15f, (value) =>
            {
                showItem.compCount.text = (int)value + "/" + ownItem.ItemTable.Piece;
                showItem.compGauage.fillAmount = value / ownItem.ItemTable.Piece;
                if ((int)value == ownItem.ItemTable.Piece)
                {
                    showItem.comp.SetActive(true);
                    effect01.SetActive(true);
                }
                else
                {
                    showItem.comp.SetActive(false);
                }

                
            })
            .SetDelay(1.5f)
            .SetEase(Ease.Linear);
            

            showItem.itemDeailRoot.SetActive(true);
        }
        else if(pickItem.itemType == ItemType.Gold)
        {
            // Gold has no piece gauge, so the detail root is hidden and the top bar is refreshed
            // with the user's gold, which already includes this reward.
            showItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Gold");
            showItem.curPiece.text = "x " + pickItem.receiveCount;
            showItem.name.text = UtilLocal.Get(6);
            showItem.SetQuality(pickItem.quality);
            showItem.itemDeailRoot.SetActive(false);

            SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetGold(user.info.Gold, true);
            showItem.comp.SetActive(false);
        }
    }

    public void OnConfirmClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public void OnGotoEquip()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Equip);
        if (SingletonMonoBehaviour<TutorialManager>.Instance.GetState() == TutorialManager.State.OpenBoxGotoEquip)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState(TutorialManager.State.TutorialEnd);
        }
    }

    /// <summary>
    /// Item entries take their quality from the item table, while gold entries use the pick's own
    /// quality.
    /// </summary>
    public void SetResultItem(PickItem pickItem, UIBoxOpenResultItem resultItem)
    {
        if (pickItem.itemType == ItemType.Item)
        {
            User user = SingletonMonoBehaviour<AppManager>.Instance.User;
            var item = user.inventory.GetItem(pickItem.id);
            resultItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(item.ItemTable.IconName);
            resultItem.name.text = UtilLocal.Get(item.ItemTable.ItemName);
            resultItem.curPiece.text = "x " + pickItem.receiveCount;
            resultItem.SetQuality(item.ItemTable.Quality);
        }
        else if (pickItem.itemType == ItemType.Gold)
        {
            resultItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Gold");
            resultItem.curPiece.text = "x " + pickItem.receiveCount;
            resultItem.name.text = UtilLocal.Get(6);
            resultItem.SetQuality(pickItem.quality);
        }
    }


    /// <summary>
    /// Spawns one pooled entry per pick under the grid parent and records it in m_ResultItems so
    /// ShowView can return it to the pool.
    /// </summary>
    void SetResultItems(List<PickItem> pickItems)
    {
        GridLayoutGroup gridLayoutGroup = resultListParent.GetComponent<GridLayoutGroup>();
        for(int i = 0; i < pickItems.Count; ++i)
        {
            var item = m_ResultItemPool.Spawn();
            m_ResultItems.Add(item);
            item.transform.SetParent(resultListParent);

            SetResultItem(pickItems[i], item.GetComponent<UIBoxOpenResultItem>());
        }

        StartCoroutine(CoMoveCard());
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_openfinish", 1f);
    }
    
    /// <summary>
    /// Hides every child of the grid parent, then shows them one by one every 0.1 seconds, each
    /// shrinking from 1.3 scale to 1 over 0.15 seconds.
    /// </summary>
    IEnumerator CoMoveCard()
    {
        for(int i = 0; i < resultListParent.childCount; ++i)
        {
            Transform child = resultListParent.GetChild(i);
            child.gameObject.SetActive(false);
        }

        for(int i = 0; i < resultListParent.childCount; ++i)
        {
            Transform child = resultListParent.GetChild(i);
            child.gameObject.SetActive(true);
            child.localScale = Vector3.one * 1.3f;
            child.DOScale(Vector3.one, 0.15f);
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }

    /// <summary>
    /// Counterpart to Result_Enter: the box light stays off only while a tutorial is in progress.
    /// </summary>
    void Update()
    {
        if(boxLight.enabled == false && false == SingletonMonoBehaviour<TutorialManager>.Instance.IsProgress())
        {
            boxLight.enabled = true;
        }
    }
}
