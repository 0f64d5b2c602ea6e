using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    // A part's rating of 0 to 5, shown as the filled share of its image.
    public class RatingWidget : MonoBehaviour
    {
        public const int MaxRating = 5;
        public Image ratingImage;

        public int Rating { get; private set; }

        public void SetRating(int rating)
        {
            Rating = Mathf.Clamp(rating, 0, MaxRating);
            if (ratingImage != null)
            {
                ratingImage.fillAmount = Rating / (float)MaxRating;
            }
        }
    }
}
