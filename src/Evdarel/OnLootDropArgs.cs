/*
 * Event data that carries the transforms of dropped loot.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    public class OnLootDropArgs : EventArgs
    {
        public Transform[] loot;
    }
}
