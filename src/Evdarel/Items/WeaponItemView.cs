/*
 * Connects a weapon item to the weapon behaviour on the same object. Awake copies the model's ID
 * and shop icon onto the IWeaponView. SetUpDataFromGoogle finds a weapons data row by the object's
 * name and copies it into prices on the model, firing settings on the weapon and shot settings on
 * the weapon's shot prefab.
 */
using CydaNix.Util;
using UnityEngine;
using Evdarel.Data;

namespace Evdarel.Items
{
    public class WeaponItemView : ItemView<WeaponItemModel, WeaponItemController>
    {

        public WeaponItemView playerWeaponReference;

        private WeaponsData myData;

        public Sprite ShopIcon
        {
            get
            {
                return this.Model.shopPrefab;
            }
        }

        public Sprite ShopScrapIcon
        {
            get
            {
                return this.Model.shopScrapPrefab;
            }
        }

        public virtual IEncyclopediaPickupEntry EncyclopediaPickUp
        {
            get
            {
                return Model;
            }
        }


        public override void Awake()
        {
            if (GetComponent<IWeaponView>() != null)
            {
                GetComponent<IWeaponView>().WeaponID = this.Model.ID;
                GetComponent<IWeaponView>().ShopIcon = ShopIcon;
            }
        }

        public void SetUpDataFromGoogle(string parentString)
        {
            // This one object name is skipped and keeps its serialized values.
            if (this.gameObject.name == "WE_HarpoonPrototype")
            {
                return;
            }

            // The lookup uses the exact object name. With no row, it logs parentString for context
            // and leaves the model and weapon unchanged.
            this.myData = ItemManagerView.Instance.GetWeaponsData(this.gameObject.name);

            if (myData == null)
            {
                Debug.LogError("(" + parentString + ") No Data on GoogleSheet found for ID: " + this.gameObject.name + " in Weapons Sheet.");
                return;
            }

            this.Model.priceBuying = myData.Shopbuyprice;
            this.Model.priceSelling = myData.Shopsellprice;
            this.Model.scrapPriceSelling = myData.Scrapprice;
            this.Model.scrapsNeededToBuild = myData.Scraptocraft;
            this.Model.scrapBuildingPrice = myData.Craftprice;
            this.Model.blueprintPriceSelling = myData.Blueprintsellprice;
            this.Model.blueprintableProbability = myData.Blueprintprobability;

            var itemWeapon = this.GetComponent<IWeaponView>();

            if (itemWeapon != null)
            {
                itemWeapon.RecoilPerSalve = myData.Recoilpersalve;
                itemWeapon.ShotCoolDown = myData.Cooldown;
                // Holddown means the trigger can be held, so single-shot is its negation.
                itemWeapon.IsSingleShot = !myData.Holddown;
                itemWeapon.ShotsPerSalve = myData.Bulletspersalve;

                if (itemWeapon.ShotPrefab != null)
                {
                    // Values are written to the component on the object referenced as ShotPrefab,
                    // not to any live shot.
                    var itemWeaponShot = itemWeapon.ShotPrefab.GetComponent<IShotView>();

                    if (itemWeaponShot != null)
                    {
                        itemWeaponShot.LifeTime = myData.Lifetime;
                        itemWeaponShot.AoERange = myData.Aoerange;
                        itemWeaponShot.ImpactForce = myData.Impactforce;
                        itemWeaponShot.ExplodeOnDeath = myData.Explodeondeath;
                        itemWeaponShot.Damage = myData.Damageperbullet;
                        itemWeaponShot.AoE = myData.Aoe;
                        itemWeaponShot.BulletSpeed = myData.Bulletspeed;
                    }
                }
            }
        }

        public string GetIDForPlayer()
        {
            // Uses the object name instead of the model ID, stripping Unity's "(Clone)" suffix and
            // any ENE_ marker; for example, "ENE_Gun(Clone)" gives "Gun".
            string retID = this.gameObject.name;

            if (retID.Contains("(Clone)"))
            {
                retID = retID.Replace("(Clone)", string.Empty);
            }

            if (retID.Contains("ENE_"))
            {
                retID = retID.Replace("ENE_", string.Empty);
            }
            return retID;
        }
    }
}
