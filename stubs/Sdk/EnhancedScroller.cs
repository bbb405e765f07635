// Stand-in for the EnhancedScroller UI package (EnhancedUI.EnhancedScroller): a list that asks its delegate
// for its rows, builds one cell per row under itself, and scrolls, loops, jumps and snaps over the rows'
// cumulative sizes. Every row is in view: a list shows all of its rows, a reel (loop) one turn of them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int cellIndex, dataIndex;
        public virtual void RefreshCellView() { }
    }

    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);

    public class EnhancedScroller : MonoBehaviour
    {
        public bool loop;
        public bool snapping = true;
        public ScrollerSnappedDelegate scrollerSnapped;
        IEnhancedScrollerDelegate del;
        bool reload;
        float position;
        readonly List<float> offsets = new List<float> { 0f };   // where each row starts; the last entry is the total
        readonly List<EnhancedScrollerCellView> cells = new List<EnhancedScrollerCellView>();

        int Count => offsets.Count - 1;

        public IEnhancedScrollerDelegate Delegate { get { return del; } set { del = value; reload = true; } }

        public float ScrollPosition
        {
            get { return position; }
            set
            {
                float total = offsets[Count];
                position = !loop ? Math.Clamp(value, 0f, offsets[Math.Max(Count - 1, 0)]) : total > 0f ? (value % total + total) % total : 0f;
            }
        }

        public int StartDataIndex => RowAt(position);
        public int EndDataIndex => Count == 0 ? 0 : loop ? (StartDataIndex + Count - 1) % Count : Count - 1;

        void Update()
        {
            if (reload) ReloadData();
        }

        public void ReloadData(bool keepPosition = false, float scrollPositionFactor = 0f)
        {
            reload = false;
            foreach (var cell in cells)
            {
                cell.gameObject.SetActive(false);
                Destroy(cell.gameObject);
            }
            cells.Clear();
            offsets.RemoveRange(1, Count);
            int count = del == null ? 0 : del.GetNumberOfCells(this);
            for (int i = 0; i < count; i++) offsets.Add(offsets[i] + del.GetCellViewSize(this, i));
            for (int i = 0; i < count; i++)
            {
                var cell = del.GetCellView(this, i, i);
                cell.dataIndex = cell.cellIndex = i;
                cells.Add(cell);
            }
            ScrollPosition = keepPosition ? position : scrollPositionFactor * offsets[Count];
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = Instantiate(cellPrefab, transform);
            cell.gameObject.SetActive(true);
            return cell;
        }

        // Puts the row's point at cellOffset (0 top, 1 bottom) at scrollerOffset of the view.
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f)
        {
            if (Count == 0) return;
            int i = Math.Clamp(dataIndex, 0, Count - 1);
            ScrollPosition = offsets[i] + cellOffset * (offsets[i + 1] - offsets[i]) - scrollerOffset * offsets[Count];
        }

        // A list snaps its top row into place; a reel snaps to its row boundary and reports the middle row in view.
        public void Snap()
        {
            if (Count == 0) return;
            int top = StartDataIndex, row = loop ? (top + (Count - 1) / 2) % Count : top;
            ScrollPosition = offsets[top];
            scrollerSnapped?.Invoke(this, row, row);
        }

        int RowAt(float at)
        {
            if (Count == 0) return 0;
            int i = offsets.BinarySearch(at);
            return Math.Clamp(i < 0 ? ~i - 1 : i, 0, Count - 1);
        }
    }
}
