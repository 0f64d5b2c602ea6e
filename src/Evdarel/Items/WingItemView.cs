/*
 * Unity component that sets an airship wing's turn speed on its actor at Start and shows a skin.
 * It filters available skins by inventory ownership, always keeping the first available one, and
 * cycles through them. The chosen skin is applied to a graphic object reached through the
 * transform hierarchy. SetUpDataFromGoogle copies prices from sheet data.
 */
using System.Collections.Generic;

namespace Evdarel.Items
{
	using UnityEngine;
	using System.Linq;

	public class WingItemView : ItemView<WingItemModel, WingItemController>
    {
		private PlanesData myData;

		public GameObject GraphicContainer
		{
			get { return transform.parent.GetChild(0).GetChild(0).GetChild(0).GetChild(0).gameObject; }
		}

		public void Start()
        {
            Actor.SetTurnSpeed(Model.turnSpeed);
			InitalizeSkin ();
        }

		/// <summary>
		/// Copies only prices from the sheet, and turn speed is left untouched. A missing row is
		/// only logged.
		/// </summary>
		public void SetUpDataFromGoogle()
		{

			myData = ItemManagerView.Instance.GetPlanesData(Model.ID);

			if (myData == null)
			{
				Debug.LogError("No Data on GoogleSheet found for ID: " + Model.ID + " in Planes Sheet.");
			}
			else
			{
				Model.scrapBuildingPrice = myData.Craftprice;
				Model.scrapsNeededToBuild = myData.Scraptocraft;
				Model.priceBuying = myData.Shopbuyprice;
				Model.priceSelling = myData.Shopsellprice;
				Model.scrapPriceSelling = myData.Scrapprice;
				Model.blueprintPriceSelling = myData.Blueprintsellprice;
			}

		}

		public SkinItemView[] AvailableSkins
		{
			get { return Model.AvailableSkins.ToArray(); }
		}

		public SkinItemView[] OwnedSkins
		{
			get { return getOwnedSkins().ToArray(); }
		}

		/// <summary>
		/// Rebuilds the owned skins, then applies the last one whose ID matches siv, or the first
		/// owned skin when none match.
		/// </summary>
		public void ApplySkin(SkinItemView siv)
		{
			Model.ownedSkins = getOwnedSkins();
			int i = 0;

			for (int j = 0; j < Model.ownedSkins.Count; j++)
			{
				if (Model.ownedSkins[j].ID == siv.ID)
				{
					i = j;
				}
			}

			Model.CurrentSkin = Model.ownedSkins[i];
			Model.CurrentSkin.ApplySkin(GraphicContainer);
		}

		/// <summary>
		/// Forward step with wrap-around. An unlisted current skin starts from index 0.
		/// </summary>
		public SkinItemView NextSkin()
		{
			Model.ownedSkins = getOwnedSkins();
			if (Model.ownedSkins.Count == 0)
			{
				return Model.CurrentSkin;
			}
			int index = Model.ownedSkins.IndexOf(Model.CurrentSkin);
			index++;
			if (index >= Model.ownedSkins.Count)
			{
				index = 0;
			}
			Model.CurrentSkin = Model.ownedSkins[index];
			Model.CurrentSkin.ApplySkin(GraphicContainer);

			return Model.CurrentSkin;
		}

		/// <summary>
		/// Backward step with wrap-around. Index 0 or an unlisted skin lands on the last owned
		/// skin.
		/// </summary>
		public SkinItemView PreviousSkin()
		{
			Model.ownedSkins = getOwnedSkins();
			if (Model.ownedSkins.Count == 0)
			{
				return Model.CurrentSkin;
			}
			int index = Model.ownedSkins.IndexOf(Model.CurrentSkin);
			index--;
			if (index < 0)
			{
				index = Model.ownedSkins.Count - 1;
			}
			Model.CurrentSkin = Model.ownedSkins[index];
			Model.CurrentSkin.ApplySkin(GraphicContainer);

			return Model.ownedSkins[index];
		}

		/// <summary>
		/// Example: available A, B with only B in the inventory gives B, A. An empty AvailableSkins
		/// gives an empty list.
		/// </summary>
		private List<SkinItemView> getOwnedSkins()
		{

			List<SkinItemView> ownedSkins = new List<SkinItemView>();

			foreach (SkinItemView siv in Model.AvailableSkins)
			{
				if (GameView.Instance.Inventory.GetItemByID(siv.ID).NumOwned > 0)
				{
					ownedSkins.Add(siv);
				}
			}

			if (Model.AvailableSkins.Count > 0 && !ownedSkins.Contains(Model.AvailableSkins[0]))
			{
				ownedSkins.Add(Model.AvailableSkins[0]);
			}


			return ownedSkins;


		}

		private void InitalizeSkin()
		{
			Model.ownedSkins = getOwnedSkins();

			if (Model.CurrentSkin == null)
			{
				if (Model.AvailableSkins.Count > 0)
				{
					Model.CurrentSkin = Model.AvailableSkins[0];
				}
				else
				{
					return;
				}
			}

			Model.CurrentSkin.ApplySkin(GraphicContainer);
		}

		public SkinItemView CurrentSkin
		{
			get { return Model.CurrentSkin; }
		}

		/// <summary>
		/// Stores the skin without applying it to the graphic.
		/// </summary>
		public void SetSkin(SkinItemView skin)
		{
			Model.CurrentSkin = skin;
		}

	}
}
