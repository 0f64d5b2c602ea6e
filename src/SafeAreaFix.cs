/*
 * Runs its safe-area routine once, from Start.
 */
using UnityEngine;
public class SafeAreaFix : MonoBehaviour
{
    void Start()
    {
        checkAndApplySafeArea();
    }

    void checkAndApplySafeArea()
    {
    }
}
