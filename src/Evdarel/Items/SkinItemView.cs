using Evdarel.Data;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Items
{
    public class SkinItemView : ItemView<SkinItemModel, SkinItemController>
    {
        public string ID
        {
            get
            {
                return this.Model.ID;
            }
        }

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

        public Material ChassisMaterial
        {
            get
            {
                return Model.ChassisMaterial;
            }
        }

        public BodyItemView ChassiBaseObject
        {
            get
            {
                return Model.ChassiBaseObject;
            }
        }

        public Material EngineMaterial
        {
            get
            {
                return Model.EngineMaterial;
            }
        }

        public EngineItemView EngineBaseObject
        {
            get
            {
                return Model.EngineBaseObject;
            }
        }

        public Material WingsMaterial
        {
            get
            {
                return Model.WingsMaterial;
            }
        }

        public WingItemView WingsBaseObject
        {
            get
            {
                return Model.WingsBaseObject;
            }
        }

        public Color AverageSkinColor
        {
            get
            {
                return Model.AverageSkinColor;
            }
        }

        private string myPAP
        {
            get
            {
                // The prefix is the first six characters of the object name, so a name like
                // "ABCDEF_Red" gives "ABCDEF"; names shorter than six characters throw here.
                return this.gameObject.name.Substring(0, 6);
            }
        }

        public virtual IEncyclopediaPickupEntry EncyclopediaPickUp
        {
            get
            {
                return Model;
            }
        }

        /// <summary>
        /// Updates the base items and the saved current skin first, then recolours the given
        /// container directly.
        /// </summary>
        public void ApplySkin(GameObject GraphicsContainer)
        {
            ApplySkin();
            ApplySkinAtRuntime(GraphicsContainer);
        }

        public void ApplySkin()
        {
            /// eigentlich egal, aber dann wird gar nicht geskint
            if (Model.ChassiBaseObject == null || Model.WingsBaseObject == null || Model.EngineBaseObject == null)
            {
                // Without all three base items, the current skin recorded in the game status is
                // also left unchanged.
                return;
            }

            GameObject oldChassis = Model.ChassiBaseObject.GamePrefab;
            GameObject oldWings = Model.WingsBaseObject.GamePrefab;
            GameObject oldEngine = Model.EngineBaseObject.GamePrefab;

            /// do the skinning
            Model.ChassiBaseObject.SetSkin(this);
            Model.WingsBaseObject.SetSkin(this);
            Model.EngineBaseObject.SetSkin(this);

            /// save the current skin
            GameView.Instance.GameStatusManager.CurrentSkin = Model.ID;
        }

        /// <summary>
        /// GetComponentsInChildren includes the container's own transform, so the container itself
        /// can match. The result is an empty array when no name contains checkString.
        /// </summary>
        Transform[] getTransformContaining(string checkString, GameObject container)
        {
            Transform[] ttransforms = container.GetComponentsInChildren<Transform>();

            List<Transform> retList = new List<Transform>();

            foreach (Transform t in ttransforms)
            {
                if (t.gameObject.name.Contains(checkString))
                {
                    retList.Add(t);
                }
            }

            return retList.ToArray();
        }

        public void ApplySkinAtRuntime(GameObject container)
        {
            // A container named with this prefix gives its first child's MeshRenderer the chassis
            // material, so that first child must exist.
            if (container.name.Contains(myPAP))
            {
                MeshRenderer ttMR = container.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>();
                ttMR.sharedMaterial = Model.ChassisMaterial;
            }

            // Each direct child is tested against the name rules. Reading GetChild(0) only after a
            // marker matches means every matching child must have at least one child of its own.
            for (int i = 0; i < container.transform.childCount; i++)
            {
                // _RD children whose first child carries this prefix get the chassis material on
                // all their meshes.
                if (container.transform.GetChild(i).gameObject.name.Contains("_RD") && container.transform.GetChild(i).GetChild(0).gameObject.name.Contains(myPAP))
                {
                    MeshRenderer[] ttMR = container.transform.GetChild(i).gameObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer tt in ttMR)
                    {
                        tt.sharedMaterial = Model.ChassisMaterial;
                    }
                }


                if (container.transform.GetChild(i).gameObject.name.Contains("_WI_") && container.transform.GetChild(i).GetChild(0).gameObject.name.Contains(myPAP))
                {

                    MeshRenderer[] ttMR = container.transform.GetChild(i).gameObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer tt in ttMR)
                    {
                        // && binds tighter than ||, so a RamShields mesh gets the wings material
                        // whatever its prefix.
                        if (tt.gameObject.name.Contains(myPAP) && tt.gameObject.name.Contains("_WI_") || tt.gameObject.name.Contains("RamShields"))
                        {
                            tt.sharedMaterial = Model.WingsMaterial;
                        }
                    }

                }

                if (container.transform.GetChild(i).gameObject.name.Contains("_EN_") && container.transform.GetChild(i).GetChild(0).gameObject.name.Contains(myPAP))
                {
                    MeshRenderer[] ttMR = container.transform.GetChild(i).gameObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer tt in ttMR)
                    {
                        tt.sharedMaterial = Model.EngineMaterial;
                    }
                }

                // A second pass over every _WI_ child gives the engine material to meshes named
                // with this prefix and _EN_. Because it runs after the wing branch, a mesh whose
                // name contains both _WI_ and _EN_ ends up with the engine material.
                if (container.transform.GetChild(i).gameObject.name.Contains("_WI_"))
                {
                    MeshRenderer[] tteMR = container.transform.GetChild(i).gameObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer tte in tteMR)
                    {
                        if (tte.gameObject.name.Contains(myPAP) && tte.gameObject.name.Contains("_EN_"))
                        {
                            tte.sharedMaterial = Model.EngineMaterial;
                        }
                    }
                }
            }
        }


        public string GetIDForPlayer()
        {
            string retID = ID;
            // Replace removes every occurrence, not only a leading one; for example, "ENE_X"
            // becomes "X".
            if (retID.Contains("ENE_"))
            {
                retID = retID.Replace("ENE_", string.Empty);
            }
            return retID;
        }
    }
}
