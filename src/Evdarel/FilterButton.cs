/*
 * Highlights a filter button when the parent grid's current item type or category matches this
 * button's value. Awake finds the grid through the parent IScrollGrid and builds a second color
 * block that swaps only the normal color. It then refreshes on every grid update and once at
 * startup.
 */
using UnityEngine;

using Evdarel;
using Evdarel.Items;
using UnityEngine.UI;

using static Evdarel.Items.ItemModel;

namespace Evdarel {
	[RequireComponent( typeof( Button ) )]
	public class FilterButton:MonoBehaviour {
		public bool itemType;
		public bool itemCategory;
		public bool allOwned;

		private ItemGrid itemGrid;
		private Button myButton;

		public ItemModel.ItemType myType;
		public ItemModel.ItemCategory myCategory;

		public Color switchColor;
		private ColorBlock switchColorBlock;
		private ColorBlock standardColorBlock;

		// Use this for initialization
		public void Awake() {
			itemGrid = GetComponentInParent<IScrollGrid>().GetItemGrid();
			if(itemGrid == null) {
				Debug.LogError( "Wanted to get WorkbenchScreen on FilterButton. But there is no WorkbenchScreen in Parents on: " + this.gameObject );
			}
			itemGrid.OnGridUpdated += OnGridUpdated;

			myButton = GetComponent<Button>();
			standardColorBlock = myButton.colors;
			// ColorBlock is a struct, so this copy can change its normal color without touching
			// standardColorBlock.
			switchColorBlock = standardColorBlock;
			switchColorBlock.normalColor = switchColor;

			OnGridUpdated();
		}

		public void OnDestroy() {
			itemGrid.OnGridUpdated -= OnGridUpdated;
		}


		private void OnGridUpdated() {
			if(itemType) {
				if(itemGrid.type == myType) {
					myButton.colors = switchColorBlock;
				} else {
					myButton.colors = standardColorBlock;
				}
			}

			// When both flags are set, this check runs last and its result overrides the type
			// check.
			if(itemCategory) {
				if(itemGrid.category == myCategory) {
					myButton.colors = switchColorBlock;
				} else {
					myButton.colors = standardColorBlock;
				}
			}

		}
	}
}
