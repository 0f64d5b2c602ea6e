/*
 * Item controller for skin models, adding no behaviour of its own.
 */
using UnityEngine;

namespace Evdarel.Items
{
    public class SkinItemController : ItemController<SkinItemModel>
    {

    }
}
