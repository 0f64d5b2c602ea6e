using UnityEngine;
using UnityEngine.UI;

namespace Evdarel.Data
{
    // One entry of a stats list: the item's icon, how many, and a cross over it when lost.
    public class ListingScrapPanel : MonoBehaviour
    {
        public Image Icon;
        public Text CountText;
        public GameObject CrossOut;

        public void Setup(Sprite icon, int count, bool crossout)
        {
            if (Icon != null) Icon.sprite = icon;
            if (CountText != null) CountText.text = count.ToString();
            if (CrossOut != null) CrossOut.SetActive(crossout);
        }
    }
}
