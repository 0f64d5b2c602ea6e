// Stand-in for Unity UI Extensions' ScrollPositionController: holds the scroll position within the data count,
// moves it by a drag with the left mouse button and raises its updates.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class ScrollPositionController : MonoBehaviour
    {
        [Serializable]
        public class UpdatePositionEvent : UnityEvent<float>
        {
        }

        public UpdatePositionEvent OnUpdatePosition = new UpdatePositionEvent();

        // Screen pixels that a drag moves for one item.
        public float itemHeight = 100f;

        private int dataCount;
        private float position;
        private float dragY;

        public void SetDataCount(int count)
        {
            dataCount = count;
        }

        // Dragging up brings the later items in.
        private void Update()
        {
            if (Input.GetMouseButtonDown(0)) dragY = Input.mousePosition.y;
            if (!Input.GetMouseButton(0) || Input.mousePosition.y == dragY) return;
            position = Mathf.Clamp(position + (Input.mousePosition.y - dragY) / itemHeight, 0f, Mathf.Max(dataCount - 1, 0));
            dragY = Input.mousePosition.y;
            OnUpdatePosition.Invoke(position);
        }
    }
}
