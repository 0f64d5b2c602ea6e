/*
 * Unity component that applies an airship engine's model to its actor. Start sets speed, creates
 * the special ability object and shows a skin. Skin methods filter available skins by inventory
 * ownership, cycle through them and apply the result to a graphic object reached through the
 * transform hierarchy. SetUpDataFromGoogle copies prices from sheet data, and OnDestroy tears down
 * the ability.
 */
using System.Collections.Generic;

namespace Evdarel.Items
{
    using UnityEngine;
    using System.Linq;

    public class EngineItemView : ItemView<EngineItemModel, EngineItemController>
    {
        /// <summary>
        /// Sheet row kept after SetUpDataFromGoogle. It is null when no row matched.
        /// </summary>
        private PlanesData myData;

        /// <summary>
        /// Built once by SetupAbility and torn down in OnDestroy. It is null for NONE.
        /// </summary>
        private ISpecialAbility specialAbility;

        public GameObject GraphicContainer {
            get { return transform.parent.GetChild(0).GetChild(0).GetChild(0).GetChild(0).gameObject; }
        }

        public void Start () {

            Actor.SetSpeed(Model.speed);

			SetupAbility();

            InitalizeSkin();
        }

        /// <summary>
        /// Copies only prices from the sheet row, and speed stays as set in the inspector. A
        /// missing row is only logged.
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

        public SkinItemView[] AvailableSkins{
            get { return Model.AvailableSkins.ToArray(); }
        }

        public SkinItemView[] OwnedSkins{
            get { return getOwnedSkins().ToArray(); }
        }

		/// <summary>
		/// Uses Model.ownedSkins as last stored by InitalizeSkin, NextSkin or PreviousSkin, without
		/// rebuilding it, so Start must have run first. The last skin whose ID matches wins. With
		/// no match the first owned skin is applied, and an empty list fails on the index.
		/// </summary>
		public void ApplySkin(SkinItemView siv)
		{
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
		/// Forward step with wrap-around. An unlisted current skin gives IndexOf -1, which becomes
		/// index 0. Example: with three owned skins and the current one at 2, index 3 wraps to 0.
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
		/// Backward step with wrap-around. From index 0, or from an unlisted skin, it lands on the
		/// last owned skin.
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
		/// Returns owned skins in AvailableSkins order. The first available skin is appended when
		/// the inventory shows none of it, so the list is empty only when AvailableSkins is.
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

		/// <summary>
		/// An unset CurrentSkin falls back to the first available skin. With none available, no
		/// skin is applied.
		/// </summary>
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

        public SkinItemView CurrentSkin{
            get { return Model.CurrentSkin; }
        }

        /// <summary>
        /// Only stores the skin; the graphic does not change until a later apply.
        /// </summary>
        public void SetSkin(SkinItemView skin){
            Model.CurrentSkin = skin;
        }

        /// <summary>
        /// Tears down the ability before base cleanup and clears the field.
        /// </summary>
        public override void OnDestroy()
        {
            if (specialAbility != null)
            {
                specialAbility.Teardown();
                specialAbility = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// The guard keeps an existing ability from being replaced if Start runs again. Each case
        /// passes Actor to the ability's constructor. NONE has no case and leaves the field null.
        /// </summary>
        private void SetupAbility()
        {
			if (specialAbility != null)
			{
				return;
			}

			switch (Model.specialAbility)
            {
                case EngineItemModel.SpecialAbility.BOOST:
                     specialAbility = new BoostAbilityView(Actor);
                    break;
                case EngineItemModel.SpecialAbility.STANDOFF:
                    specialAbility = new StandoffAbilityView(Actor);
                    break;
				case EngineItemModel.SpecialAbility.OVERDRIVE:
					specialAbility = new OverdriveAbilityView(Actor);
					break;
				case EngineItemModel.SpecialAbility.RAGE:
					specialAbility = new RageAbilityView(Actor);
					break;
				case EngineItemModel.SpecialAbility.REFLECT:
					specialAbility = new ReflectAbilityView(Actor);
					break;
				case EngineItemModel.SpecialAbility.SLOWDOWNGAS:
					specialAbility = new SlowdownGasAbilityView(Actor);
					break;

				
			}
        }
    }
}
