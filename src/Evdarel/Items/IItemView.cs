/*
 * Item view that hands out its ItemModel through InsecureModelAccess.
 */
using UnityEngine;

namespace Evdarel.Items
{
    public interface IItemView
    {
        ItemModel InsecureModelAccess { get; }
    }
}
