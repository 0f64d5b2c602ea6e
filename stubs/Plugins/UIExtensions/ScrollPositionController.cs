// Stand-in for Unity UI Extensions' ScrollPositionController: holds the data count and raises position updates.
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
    }
}
