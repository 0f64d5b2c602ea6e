/*
 * Chooses the temporary weapon a chest grants. With ForceRandomWeapons set, it picks a random
 * RandomWeapons entry that differs from the current weapon; otherwise it returns TempWeaponID.
 */
using UnityEngine;
using CydaNix.Util;

public class WeaponChest : MonoBehaviour
{
    public bool ForceRandomWeapons;
    public string[] RandomWeapons;
    [HideInInspector]
    public string TempWeaponID;
    public float WeaponDuration = 30.0f;
    private int randomtrys;

    public string GetWeaponID(string currentWeapon)
    {
        if (ForceRandomWeapons)
        {
            int chosenOne = RealRandom.Next(0, RandomWeapons.Length);
            // A match retries recursively. After more than 20 repeats in a row it returns the
            // first entry, even if that equals the current weapon. RandomWeapons must be
            // non-empty.
            if (RandomWeapons[chosenOne] != currentWeapon)
            {
                randomtrys = 0;
                return RandomWeapons[chosenOne];
            }
            else
            {
                randomtrys++;
                if (randomtrys > 20)
                {
                    randomtrys = 0;
                    return RandomWeapons[0];
                }

                return GetWeaponID(currentWeapon);
            }
        }

        return TempWeaponID;

    }

}
