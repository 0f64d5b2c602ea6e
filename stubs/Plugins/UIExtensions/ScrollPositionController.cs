// Stand-in for Unity UI Extensions' ScrollPositionController: holds the scroll position within the data count and raises its updates.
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

        private int dataCount;

        public void SetDataCount(int count)
        {
            dataCount = count;
        }

        public void JumpTo(int index)
        {
            OnUpdatePosition.Invoke(Mathf.Clamp(index, 0, Mathf.Max(dataCount - 1, 0)));
        }
    }
}
