// Stand-in for FancyScrollView v1 (Unity UI Extensions): a plain carousel. Cells are copies of cellBase (a
// GameObject carrying the game's FancyScrollViewCell, as the prefab holds it) placed beside it; at scroll
// position p the data item i sits at (i - p) * cellInterval + cellOffset on the 0..1 line, and every cell on
// that line gets SetContext, DataIndex, UpdateContent(data) and UpdatePosition(its place). If cellBase carries
// no cell, nothing is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class
    {
        [SerializeField]
        float cellInterval = 0.25f;
        [SerializeField]
        float cellOffset = 0.5f;
        [SerializeField]
        GameObject cellBase;

        [NonSerialized]
        readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();
        float currentPosition;

        protected TContext context;
        protected List<TData> cellData = new List<TData>();

        protected void Awake()
        {
            cellBase.SetActive(false);
        }

        protected void SetContext(TContext context)
        {
            this.context = context;
            foreach (var cell in cells)
                cell.SetContext(context);
        }

        protected void UpdateContents()
        {
            Refresh(currentPosition, true);
        }

        protected void UpdatePosition(float position)
        {
            Refresh(position, false);
        }

        void Refresh(float position, bool updateContents)
        {
            currentPosition = position;
            float visibleMin = position - cellOffset / cellInterval;
            int firstIndex = Mathf.CeilToInt(visibleMin);
            float firstPosition = (firstIndex - visibleMin) * cellInterval;
            int count = 0;
            for (float place = firstPosition; place <= 1f; place = firstPosition + ++count * cellInterval)
            {
                if (count == cells.Count && !AddCell())
                    return;
                var cell = cells[count];
                int dataIndex = firstIndex + count;
                if (dataIndex < 0 || dataIndex >= cellData.Count)
                {
                    cell.gameObject.SetActive(false);
                    continue;
                }
                bool changed = updateContents || !cell.gameObject.activeSelf || cell.DataIndex != dataIndex;
                cell.gameObject.SetActive(true);
                if (changed)
                {
                    cell.DataIndex = dataIndex;
                    cell.UpdateContent(cellData[dataIndex]);
                }
                cell.UpdatePosition(place);
            }
            for (; count < cells.Count; count++)
                cells[count].gameObject.SetActive(false);
        }

        bool AddCell()
        {
            if (cellBase == null || cellBase.GetComponent<FancyScrollViewCell<TData, TContext>>() == null)
                return false;
            var copy = Instantiate(cellBase, cellBase.transform.parent);
            copy.SetActive(true);
            var cell = copy.GetComponent<FancyScrollViewCell<TData, TContext>>();
            cell.SetContext(context);
            cells.Add(cell);
            return true;
        }
    }

    public class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class
    {
        public int DataIndex { get; set; }

        public virtual void SetContext(TContext context)
        {
        }

        public virtual void UpdateContent(TData itemData)
        {
        }

        public virtual void UpdatePosition(float position)
        {
        }
    }
}
