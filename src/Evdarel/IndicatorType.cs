/*
 * Kinds of indicator, from enemies and portals to fish, players and fuel.
 */
using ActionAI.Core.AIMisc;
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
    public enum IndicatorType
    {
        Enemy,
        Portal,
        Fish,
        Fortune,
        Tutorial,
        Player,
        HyperFuel

    }
}
