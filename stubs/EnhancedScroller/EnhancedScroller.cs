// Stands in for EnhancedUI's EnhancedScroller: a vertical list that asks its delegate for the cell count, sizes and
// views, and shows the views of the cells inside its RectTransform's height (all cells without a RectTransform).
// Views are recycled by prefab; nothing is drawn.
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
        public int dataIndex;
        public int cellIndex;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        readonly List<(EnhancedScrollerCellView prefab, EnhancedScrollerCellView view)> active = new List<(EnhancedScrollerCellView, EnhancedScrollerCellView)>();
        readonly List<(EnhancedScrollerCellView prefab, EnhancedScrollerCellView view)> recycled = new List<(EnhancedScrollerCellView, EnhancedScrollerCellView)>();
        readonly List<float> starts = new List<float>();
        float contentSize, scrollPosition;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        float ViewportSize { get { return transform is RectTransform r ? r.rect.height : float.MaxValue; } }
        float ScrollSize { get { return Mathf.Max(0f, contentSize - ViewportSize); } }

        public float NormalizedScrollPosition { get { return ScrollSize > 0f ? scrollPosition / ScrollSize : 0f; } }

        /// <summary>
        /// Cells are laid end to end from 0 with no spacing or padding. The library's scroller adds
        /// space between and around cells from its spacing and padding settings.
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            starts.Clear();
            contentSize = 0f;
            int count = Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                starts.Add(contentSize);
                contentSize += Delegate.GetCellViewSize(this, i);
            }
            Show(scrollPositionFactor * ScrollSize);
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f)
        {
            if (starts.Count == 0) return;
            dataIndex = Mathf.Clamp(dataIndex, 0, starts.Count - 1);
            float size = (dataIndex + 1 < starts.Count ? starts[dataIndex + 1] : contentSize) - starts[dataIndex];
            Show(starts[dataIndex] + cellOffset * size - scrollerOffset * ViewportSize);
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            // Recycled views are matched by prefab reference here, and views that have been
            // destroyed are skipped. The library's scroller matches recycled views by the cell
            // view's cellIdentifier string instead.
            int i = recycled.FindIndex(r => r.prefab == cellPrefab && r.view);
            EnhancedScrollerCellView view;
            if (i >= 0)
            {
                view = recycled[i].view;
                recycled.RemoveAt(i);
            }
            else view = Instantiate(cellPrefab, transform);
            view.gameObject.SetActive(true);
            active.Add((cellPrefab, view));
            return view;
        }

        void Show(float position)
        {
            scrollPosition = Mathf.Clamp(position, 0f, ScrollSize);
            foreach (var a in active) if (a.view) a.view.gameObject.SetActive(false);
            recycled.AddRange(active);
            active.Clear();
            float end = scrollPosition + ViewportSize;
            for (int i = 0, cell = 0; i < starts.Count; i++)
            {
                float next = i + 1 < starts.Count ? starts[i + 1] : contentSize;
                if (next <= scrollPosition || starts[i] >= end) continue;
                int cellIndex = cell++;
                var view = Delegate.GetCellView(this, i, cellIndex);
                view.dataIndex = i;
                view.cellIndex = cellIndex;
                view.transform.localPosition = new Vector3(0f, scrollPosition - starts[i], 0f);
            }
        }
    }
}
