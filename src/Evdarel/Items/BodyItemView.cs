/*
 * Unity component that applies an airship body item's model to its actor. At Start it sets base
 * health, builds the passive ability, sets the Rigidbody mass and shows a skin. Skin methods
 * rebuild the owned-skin list from the game inventory, cycle through it and apply the chosen skin
 * to a graphic object found by walking the transform hierarchy. SetUpDataFromGoogle copies prices
 * and HP from sheet data into the model, so it must run before Start for that HP to reach the
 * actor. OnDestroy tears down the passive ability.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evdarel.Items
{
    using UnityEngine;

    public class BodyItemView : ItemView<BodyItemModel, BodyItemController>
    {

        /// <summary>
        /// Created by SetupPassive and torn down in OnDestroy. It stays null for NONE.
        /// </summary>
        private IPassiveAbility passiveAbility;
        /// <summary>
        /// Row from the planes sheet, kept after SetUpDataFromGoogle. It is null when no row
        /// matched the model ID.
        /// </summary>
        private PlanesData myData;

        /// <summary>
        /// Starts at this object's parent and takes the first child four levels down.
        /// </summary>
        public GameObject GraphicContainer {
            get { return transform.parent.GetChild(0).GetChild(0).GetChild(0).GetChild(0).gameObject; }
        }

        public SkinItemView CurrentSkin{
            get { return Model.CurrentSkin; }
        }

        public void SetSkin(SkinItemView skin){
            Model.CurrentSkin = skin;
        }

        /// <summary>
        /// Returns a new array on each read, so changing it does not change the model list.
        /// </summary>
        public SkinItemView[] AvailableSkins{
            get { return Model.AvailableSkins.ToArray(); }
        }

        /// <summary>
        /// Queries the inventory on every read rather than using the stored Model.ownedSkins.
        /// </summary>
        public SkinItemView[] OwnedSkins{
            get { return getOwnedSkins().ToArray(); }
        }

        /// <summary>
        /// Health and the passive ability come first, then mass, then the skin. Mass is only set
        /// when the actor has a transform that carries a Rigidbody.
        /// </summary>
        public void Start () {

			Actor.SetBaseHealth(Model.health);

			SetupPassive();

            if (Actor.myTransform != null)
            {
                var rigid = Actor.myTransform.GetComponent<Rigidbody>();
                if (rigid != null)
                {
                    rigid.mass = Model.bodyMass;
                }
            }

            InitalizeSkin();
        }

        /// <summary>
        /// Copies shop, scrap and blueprint prices plus HP from the sheet row. On a missing row it
        /// only logs, and the model keeps its inspector values. Run it before Start, which is where
        /// health is handed to the actor.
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
                Model.health = myData.HP;
            }

        }

        /// <summary>
        /// Finds the owned skin with the same ID as siv, and the last match wins. If none matches,
        /// i stays 0 and the first owned skin is applied instead. It needs at least one owned skin,
        /// which getOwnedSkins provides whenever AvailableSkins is not empty.
        /// </summary>
        public void ApplySkin(SkinItemView siv){
            Model.ownedSkins = getOwnedSkins();
                int i = 0;

                for (int j = 0; j < Model.ownedSkins.Count; j++) {
                    if (Model.ownedSkins [j].ID == siv.ID) {
                        i = j;
                    }
                }

                Model.CurrentSkin = Model.ownedSkins [i];
                Model.CurrentSkin.ApplySkin (GraphicContainer);
        }

        /// <summary>
        /// Steps forward through owned skins with wrap-around. If CurrentSkin is not in the list,
        /// IndexOf gives -1, so the step lands on index 0.
        /// </summary>
        public SkinItemView NextSkin(){
            Model.ownedSkins = getOwnedSkins();
            if (Model.ownedSkins.Count == 0){
                return Model.CurrentSkin;
            }
            int index = Model.ownedSkins.IndexOf(Model.CurrentSkin);
            index++;
            if (index >= Model.ownedSkins.Count){
                index = 0;
            }

            // ApplySkin rebuilds the list again and matches by ID, which sets CurrentSkin and
            // updates the graphic.
            ApplySkin (Model.ownedSkins [index]);

            return Model.ownedSkins[index];
        }

        /// <summary>
        /// Steps backward with wrap-around. With three owned skins and the current one at 0, index
        /// becomes -1 and wraps to 2. An unlisted current skin gives -2, which also wraps to the
        /// last.
        /// </summary>
        public SkinItemView PreviousSkin(){
            Model.ownedSkins = getOwnedSkins();
            if (Model.ownedSkins.Count == 0){
                return Model.CurrentSkin;
            }
            int index = Model.ownedSkins.IndexOf(Model.CurrentSkin);
            index--;
            if (index < 0){
                index = Model.ownedSkins.Count - 1;
            }
            Model.CurrentSkin = Model.ownedSkins[index];
            Model.CurrentSkin.ApplySkin (GraphicContainer);

            return Model.ownedSkins[index];
        }

        /// <summary>
        /// Keeps the available skins the inventory shows at least one of, in AvailableSkins order,
        /// then appends the first available skin if it is not already there. Example: available A,
        /// B, C with only B owned gives B, A. GetItemByID must return an item for every skin ID,
        /// since NumOwned is read directly.
        /// </summary>
        private List<SkinItemView> getOwnedSkins(){

            List<SkinItemView> ownedSkins = new List<SkinItemView>();

            foreach (SkinItemView siv in Model.AvailableSkins) {

                if (GameView.Instance.Inventory.GetItemByID (siv.ID).NumOwned > 0) {
                    ownedSkins.Add (siv);
                }
            }

            if (Model.AvailableSkins.Count > 0 && !ownedSkins.Contains (Model.AvailableSkins[0])) {
                ownedSkins.Add (Model.AvailableSkins [0]);
            }

            return ownedSkins;
        }

        /// <summary>
        /// Keeps an existing CurrentSkin, otherwise falls back to the first available skin. With no
        /// available skins nothing is applied.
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

        /// <summary>
        /// Tears down the passive ability before base cleanup and clears the field so it is not
        /// torn down twice.
        /// </summary>
        public override void OnDestroy()
        {
            if (passiveAbility != null)
            {
                passiveAbility.Teardown();
                passiveAbility = null;
            }

            base.OnDestroy();
        }

      

        /// <summary>
        /// Each case makes a new ability object and hands it the actor cast to IPlayerPlane, which
        /// is null if the actor is not one. NONE has no case, so passiveAbility stays null.
        /// </summary>
        private void SetupPassive()
        {
            switch (Model.passiveAbility)
            {
                case BodyItemModel.PassiveAbility.PROTECTOR:
                    {
                        passiveAbility = new ProtectorPassiveAbility();
                        passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                    }
                case BodyItemModel.PassiveAbility.SAFETY_NET:
                    {
                        passiveAbility = new SafetyNetPassiveAbility();
                        passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                    }
                case BodyItemModel.PassiveAbility.LASER_SIGHT:
                    {
                        passiveAbility = new LaserSightPassiveAbility();
                        passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                    }
                case BodyItemModel.PassiveAbility.ENEMY_RADAR:
                    {
                        passiveAbility = new EnemyRadarPassiveAbility();
                        passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                    }
                case BodyItemModel.PassiveAbility.MINIMAP:
                    {
                        passiveAbility = new MiniMapPassiveAbility();
                        passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                    }
                case BodyItemModel.PassiveAbility.PICKUP_MAGNET:
                    {
                    passiveAbility = new PickUpMagnetPassiveAbillity();
                    passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                }
                case BodyItemModel.PassiveAbility.FISH_RADAR:
                    {
                        passiveAbility = new FishRadarPassiveAbility();
                        passiveAbility.SetupAbility(Actor as IPlayerPlane);
                        break;
                    }
                case BodyItemModel.PassiveAbility.SUMMON:
                {
                    passiveAbility = new SummonPassiveAbility();
                    passiveAbility.SetupAbility(Actor as IPlayerPlane);
                    break;
                }

            }
        }
    }
}
