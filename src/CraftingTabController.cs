/*
 * Shows a crafting tab only when at least one resource of its material group has been invented. It
 * also shows the tab's "new" label when an owned resource of that group has not yet been seen in
 * the inventory. Both are recomputed on enable, after an item is crafted and when the manager
 * reports a label change. Each check filters manager.AllResources by category and looks up every
 * item in the game inventory.
 */
using Evdarel.Items;
using Evdarel.Items.Crafting;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CraftingTabController:MonoBehaviour {
	[SerializeField]
	private CraftingManager manager;
	[SerializeField]
	private MaterialGroup _materialGroup;
	[SerializeField]
	private Transform tabTransform;

	private GameObject newLable;


	void Start() {
		manager.onItemCrafted += OnItemCrafted;
		manager.onNewLabelChanged += OnNewLabelChanged;
	}

	void OnEnable() {
		// The label is taken as the fourth child (index 3) of the tab, so the tab needs at least
		// four children.
		newLable = tabTransform.GetChild( 3 ).gameObject;
		onInventoryUpdated();
	}

	void OnDestroy() {
		manager.onItemCrafted -= OnItemCrafted;
		manager.onNewLabelChanged -= OnNewLabelChanged;
	}

	private void OnNewLabelChanged() {
		onInventoryUpdated();
	}

	private void OnItemCrafted(CraftedCraftable cc) {
		onInventoryUpdated();
	}

	private void onInventoryUpdated() {
		if(hasInventedItems()) {
			tabTransform.gameObject.SetActive( true );
		} else {
			tabTransform.gameObject.SetActive( false );
		}
		if(hasNewItems()) {
			newLable.gameObject.SetActive( true );
		} else {
			newLable.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Returns true as soon as any resource of this group has one or more owned.
	/// </summary>
	private bool hasItems() {
		List<BaseCraftable> resources = manager.AllResources.Where(( it ) => it.Category.Equals( _materialGroup )).ToList();
		foreach(BaseCraftable cr in resources) {
			RepositoryItem ri = Evdarel.GameView.Instance.Inventory.GetItemByID( cr.ItemID );
			if(ri.NumOwned > 0) {
				return true;
			}
		}
		return false;
	}
	private bool hasNewItems() {
		List<BaseCraftable> resources = manager.AllResources.Where( ( it ) => it.Category.Equals( _materialGroup ) ).ToList();
		foreach(BaseCraftable cr in resources) {
			RepositoryItem ri = Evdarel.GameView.Instance.Inventory.GetItemByID( cr.ItemID );
			if(ri.NumOwned > 0) {

				// An unseen item counts as new only if at least one is owned; unseen items with
				// zero owned never show the label.
				if(!ri.SeenInInventory) {
					return true;
				}
			}
		}
		return false;
	}
	private bool hasInventedItems() {
		List<BaseCraftable> resources = manager.AllResources.Where( ( it ) => it.Category.Equals( _materialGroup ) ).ToList();
		foreach(BaseCraftable cr in resources) {
			RepositoryItem ri = Evdarel.GameView.Instance.Inventory.GetItemByID( cr.ItemID );
			// Invention alone decides whether the tab is visible; an invented item with zero owned
			// still shows the tab.
			if(ri.Invented) {
				return true;
			}
		}
		return false;
	}
}
