// Stand-in for the impostor LOD system: the LOD method and the manager that switches impostors on and off.
using UnityEngine;

namespace Imposter
{
    public enum ImposterLodMethod
    {
        ByDistance
    }
}

public class ImposterManager : MonoBehaviour
{
    public static ImposterManager instance;

    public bool active = true;

    private void Awake()
    {
        instance = this;
    }
}
