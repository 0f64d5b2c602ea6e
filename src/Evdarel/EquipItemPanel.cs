/*
 * Declares what every item tile must do: take an item and a discount, show its icon, keep its grid
 * position, switch its button, and react to selection, to equipping and to a change in the item
 * count. Subclasses supply the bodies.
 */
using Evdarel.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    // A tile of one repository item in a grid of the shop or the hangar.
    public abstract class EquipItemPanel : MonoBehaviour, IGridItem
    {
        public Image iconImage;
        public Button button;
        public Color standardTextColor = Color.white;
        public Color disabledTextColor = Color.grey;

        protected RepositoryItem item;
        /// <summary>
        /// Defaults to 1, the factor that leaves a price unchanged.
        /// </summary>
        protected float discount = 1f;

        public int Row { get; protected set; }
        public int Column { get; protected set; }

        public abstract string getItemID();
        public abstract void Setup(RepositoryItem item, float _discount = 1f);
        public abstract void SetIcon();
        public abstract void OnItemNumberChanged();
        public abstract void SetRowAndColumn(int row, int column);
        public abstract void ActivateButton(bool activate);
        public abstract void EventItemSelected();
        public abstract void ButtonEquip();
    }
}
