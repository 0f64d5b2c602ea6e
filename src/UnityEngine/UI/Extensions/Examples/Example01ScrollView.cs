/*
 * Scroll view whose cells are created from the children of a shops container. Awake subscribes
 * UpdatePosition to the position controller's OnUpdatePosition. UpdateData passes the item count
 * to the controller and refreshes the contents. UpdatePosition lays out slots across the 0..1
 * viewport, adding cells from shops children when more slots are needed, then hides the leftover
 * cells.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example01ScrollView : FancyScrollView<Example01CellDto>
    {
        [SerializeField] Transform shops;
        [SerializeField] ScrollPositionController scrollPositionController = default;

        protected override void Awake()
        {
            base.Awake();
            scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
        }

        public void UpdateData(List<Example01CellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }

        // Update the scroll position
        public override void UpdatePosition(float position)
        {
            currentPosition = position;

            // Position 2.3 with offset 0.5 and interval 0.25 gives p = 0.3, firstSpace = 0.7 ×
            // 0.25 = 0.175 and currentIndex = 1.
            var p = position - cellOffset / cellInterval;
            float firstSpace = (Mathf.Ceil(p) - p) * cellInterval;
            int currentIndex = Mathf.CeilToInt(p);
            int activeCellLength = 0;
            int cIndex = 0;
            int shopIndex = 0;

            // Counts the slots from firstSpace to 1 in cellInterval steps. Each slot beyond the
            // existing cells uses the next shops child, so shops must have at least that many
            // children.
            for (var k = firstSpace; k <= 1.0f; k += cellInterval)
            {
                if (activeCellLength >= cells.Count)
                {
                    cells.Add(CreateCell(shops.GetChild(shopIndex).transform));
                    shopIndex++;
                }
                activeCellLength++;
            }

            shops.gameObject.SetActive(false);

            activeCellLength = 0;
            for (var k = firstSpace; k <= 1.0f; k += cellInterval)
            {
                int i = (currentIndex + activeCellLength);
                // The data index is mapped onto a cell through GetLoopIndex, and only a cell that
                // is still active after UpdateCellForIndex gets a position.
                cIndex = GetLoopIndex(i, cells.Count);
                UpdateCellForIndex(cells[cIndex], i);
                if (cells[cIndex].gameObject.activeSelf)
                {
                    cells[cIndex].UpdatePosition(k);
                }
                activeCellLength++;
            }

            // Continues past the visible slots and hides cells until the count reaches the total
            // number of cells.
            cIndex = GetLoopIndex(currentIndex + activeCellLength, cells.Count);
            while (activeCellLength < cells.Count)
            {
                cells[cIndex].SetVisible(false);
                activeCellLength++;
                cIndex = GetLoopIndex(currentIndex + activeCellLength, cells.Count);
            }
        }
    }
}
