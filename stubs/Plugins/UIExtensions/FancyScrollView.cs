// Stand-in for Unity UI Extensions' FancyScrollView and its cells: a pool of cells laid out by scroll position.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public abstract class FancyScrollView<TData> : MonoBehaviour
    {
        [SerializeField, Range(float.Epsilon, 1f)]
        protected float cellInterval;
        [SerializeField, Range(0f, 1f)]
        protected float cellOffset;
        [SerializeField]
        protected bool loop;

        protected float currentPosition;
        protected readonly List<FancyScrollViewCell<TData>> cells = new List<FancyScrollViewCell<TData>>();
        protected List<TData> cellData = new List<TData>();

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// This is abstract in this stub, so each subclass must place its cells itself; UI
        /// Extensions' FancyScrollView implements UpdatePosition to lay out and fill the cells.
        /// </summary>
        public abstract void UpdatePosition(float position);

        protected void UpdateContents()
        {
            UpdatePosition(currentPosition);
        }

        protected FancyScrollViewCell<TData> CreateCell(Transform template)
        {
            var go = Instantiate(template.gameObject);
            go.transform.SetParent(transform, false);
            var cell = go.GetComponent<FancyScrollViewCell<TData>>();
            cell.SetVisible(false);
            return cell;
        }

        protected int GetLoopIndex(int index, int length)
        {
            return length <= 0 ? 0 : ((index % length) + length) % length;
        }

        protected void UpdateCellForIndex(FancyScrollViewCell<TData> cell, int dataIndex)
        {
            if (loop && cellData.Count > 0)
            {
                dataIndex = GetLoopIndex(dataIndex, cellData.Count);
            }
            else if (dataIndex < 0 || dataIndex >= cellData.Count)
            {
                cell.SetVisible(false);
                return;
            }

            cell.SetVisible(true);
            cell.DataIndex = dataIndex;
            cell.UpdateContent(cellData[dataIndex]);
        }
    }

    public class FancyScrollViewCell<TData> : MonoBehaviour
    {
        public int DataIndex { get; set; }

        public virtual void UpdateContent(TData itemData)
        {
        }

        public virtual void UpdatePosition(float position)
        {
        }

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
