/*
 * A generic item view that exposes its model through IItemView, which the inventory uses to read
 * prefab models, and lazily finds the actor it belongs to.
 */
using Evdarel.Items.Crafting;
using JetBrains.Annotations;

using UnityEngine;

namespace Evdarel.Items
{
    public class ItemView<M, C> : BaseView<M, C>, IItemView 
        where M : ItemModel
        where C : ItemController<M>, new()
    {
        
        [UsedImplicitly] public ItemModel InsecureModelAccess => this.Model;
        
        public GameObject GamePrefab => Model.gamePrefab.gameObject;

        public bool IsBlueprintable => Model.IsBlueprintable;

        private ISkyActorView _actor;
        /// <summary>
        /// Looks up an ISkyActorView on this object or its parents on first use and caches it. If
        /// none exists, it logs an error, calls Debug.Break (which pauses play in the editor) and
        /// returns null, and the lookup runs again on the next call.
        /// </summary>
        public ISkyActorView Actor
        {
            get
            {
                if (_actor == null)
                {
                    _actor = GetComponentInParent<ISkyActorView>();
                    if (_actor == null)
                    {
                        Debug.LogError("Can't find ISkyActorView in Parents on: " + this);
                        Debug.Break();
                    }
                }

                return _actor;
            }
        }
    }

    public class ItemController<M> : BaseController<M>, IItemController
        where M : ItemModel
    {
        
    }
}
