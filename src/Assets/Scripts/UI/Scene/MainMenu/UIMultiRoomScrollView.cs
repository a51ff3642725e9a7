/*
 * Connects the room list to its scroll controller, so scroll updates move the cells. Both a
 * settled scroll and a cell press record the selected index in the shared context and redraw the
 * cells. UpdateData takes the room list and also sets the controller's item count from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class UIMultiRoomScrollView : FancyScrollView<UIMultiRoomCellData, UIMultiRoomContext>
{
    [SerializeField]
    private ScrollPositionController m_ScrollPositionController;

    private void Awake()
    {
        m_ScrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
        m_ScrollPositionController.OnItemSelected.AddListener(CellSelected);
        SetContext(new UIMultiRoomContext()
        {
            OnPressedCell = OnPressedCell
        });
        base.Awake();
    }

    public void UpdateData(List<UIMultiRoomCellData> data)
    {
        cellData = data;

        m_ScrollPositionController.SetDataCount(cellData.Count);
        UpdateContents();
    }

    /// <summary>
    /// A pressed cell is scrolled to over 0.4 seconds and becomes the selection straight away,
    /// without waiting for the scroll to settle.
    /// </summary>
    private void OnPressedCell(UIMultiRoomCell cell)
    {
        m_ScrollPositionController.ScrollTo(cell.DataIndex, 0.4f, true);
        context.SelectedIndex = cell.DataIndex;
        UpdateContents();
    }

    private void CellSelected(int cellIndex)
    {
        context.SelectedIndex = cellIndex;
        UpdateContents();
    }
}
