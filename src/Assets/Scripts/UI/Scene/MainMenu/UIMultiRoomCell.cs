/*
 * Draws one room card in a scrolling room list. UpdateContent fills the title, entry fee, reward,
 * lock state and icon from a MultiTable row. UpdatePosition moves and scales the card from its
 * normalized scroll position. Presses go through the shared context that the scroll view supplies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UIMultiRoomCellData
{
    public MultiTable MultiTable;
}

public class UIMultiRoomContext
{
	public Action<UIMultiRoomCell> OnPressedCell;
	public int SelectedIndex;
}

public class UIMultiRoomCell : FancyScrollViewCell<UIMultiRoomCellData, UIMultiRoomContext>
{
    [SerializeField]
    private Text m_Title;
    [SerializeField]
    private Text m_Fee;
    [SerializeField]
    private Text m_Reward;
    [SerializeField]
    private GameObject m_LockRoot;
    [SerializeField]
    private Text m_LockLimitLevel;
    [SerializeField]
    private Button m_Button;
    [SerializeField]
    private List<Image> m_Icons;

    [SerializeField]
    private RectTransform m_OffsetX;
    [SerializeField]
    private RectTransform m_LerpMax;

    private UIMultiRoomContext m_Context;

    /// <summary>
    /// Stretches the cell over its parent's anchors and clears its offset before the first position
    /// update. Listeners are cleared before adding, so the press handler is bound only once.
    /// </summary>
    private void Start()
    {
        RectTransform rect = this.transform as RectTransform;
        rect.anchorMax = Vector2.one;
        rect.anchorMin = Vector2.zero;
        rect.anchoredPosition3D = Vector3.zero;

        UpdatePosition(0);
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(OnPressedCell);
    }

    public override void SetContext(UIMultiRoomContext context)
    {
        m_Context = context;
    }

    public override void UpdateContent(UIMultiRoomCellData cellData)
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        m_Title.text = SingletonMonoBehaviour<LocalManager>.Instance.GetText(cellData.MultiTable.groundName);
        m_Fee.text = UtilString.GetComma(cellData.MultiTable.fee) + "G";
        // The reward shown is twice the entry fee; for example, a fee of 1,000 shows 2,000G.
        m_Reward.text = UtilString.GetComma(cellData.MultiTable.fee * 2) + "G";
        if (user.info.Level < cellData.MultiTable.limitLv)
        {
            m_LockRoot.gameObject.SetActive(true);
            m_LockLimitLevel.text = UtilLocal.Get(91, cellData.MultiTable.limitLv.ToString());
        }
        else
        {
            m_LockRoot.gameObject.SetActive(false);
        }

        // Shows only the icon whose GameObject name equals iconName; if none match, all icons are
        // hidden.
        for (int i = 0; i < m_Icons.Count; i++)
        {
            if (m_Icons[i].gameObject.name == cellData.MultiTable.iconName)
            {
                m_Icons[i].gameObject.SetActive(true);
            }
            else
            {
                m_Icons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// position runs from 0 to 1 across the view, and interval is its distance to the nearer end,
    /// so scale peaks in the middle. A position of 0.5 gives scale 1.0, 0.25 gives 0.825, and 0 or
    /// 1 gives 0.65. x moves linearly from minus the offset at 0 to m_LerpMax.x minus the offset at
    /// 1.
    /// </summary>
    public override void UpdatePosition(float position)
    {
        float interval;
        if (position <= 0.5f)
        {
            interval = position;
        }
        else
        {
            interval = 1.0f - position;
        }

        float lerp = Mathf.Lerp(0, 1, position);

        this.transform.localPosition = new Vector3(((lerp * m_LerpMax.localPosition.x)) - m_OffsetX.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
        float scale = Mathf.Lerp(0.65f, 1.0f, interval * 2.0f);
        this.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Does nothing until SetContext has supplied a context.
    /// </summary>
    public void OnPressedCell()
    {
        if (m_Context != null)
        {
            m_Context.OnPressedCell(this);
        }
    }
}
