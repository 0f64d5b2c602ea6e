using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// One cell of the example scroll view: shows its item's message and stands at its scroll
    /// position along the view, 0 at the view's top and 1 at its bottom.
    /// </summary>
    public class Example01ScrollViewCell : FancyScrollViewCell<Example01CellDto>
    {
        [SerializeField] Text message;

        public override void UpdateContent(Example01CellDto itemData)
        {
            message.text = itemData.Message;
        }

        public override void UpdatePosition(float position)
        {
            float height = ((RectTransform)transform.parent).rect.height;
            ((RectTransform)transform).anchoredPosition = new Vector2(0f, (0.5f - position) * height);
        }
    }
}
