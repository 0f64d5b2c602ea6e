/*
 * Builds a rating widget at runtime: a new object with a RectTransform under the parent, holding a
 * RatingWidget whose ratingImage is an Image added to the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public static class RatingWidgetFactory
    {
        // Puts a new rating widget under parent, showing rating.
        public static RatingWidget GetRatingWidget(GameObject parent, int rating)
        {
            var go = new GameObject("RatingWidget", typeof(RectTransform));
            // Passing false keeps the new object's local layout values instead of preserving its
            // world position.
            go.transform.SetParent(parent.transform, false);
            var widget = go.AddComponent<RatingWidget>();
            widget.ratingImage = go.AddComponent<Image>();
            // The Image is assigned before SetRating, so the rating can be drawn into it.
            widget.SetRating(rating);
            return widget;
        }
    }
}
