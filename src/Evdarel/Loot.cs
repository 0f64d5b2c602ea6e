/*
 * RumbleTypeEnum lives in the Evdarel namespace, while MaterialGroup and MicroMissionType are
 * global; MaterialGroup fixes explicit values 0 to 6 so its numbers stay stable.
 */
using Evdarel.Items.Crafting;
using UnityEngine;

namespace Evdarel
{
    public enum RumbleTypeEnum{
        CHASSI,
        WEAPON,
        BOTH
    }
}

public enum MaterialGroup
{
    SCRAP_MATERIAL = 0,
    METALWORK = 1,
    PYROTECHNIQUE = 2,
    AMMO = 3,
    MECHANISM = 4,
    ADVANCED_PART = 5,
    AIRPLANE_PART = 6,
}
public enum MicroMissionType
{

    NONE,
    GOALS,
    ESCORT,
    DELIVERY,
    FLYAROUND

}
