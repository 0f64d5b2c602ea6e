/*
 * Stops the attached particle system effectDuration seconds after each enable and disables any
 * CFX_Demo_Translate on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
    public float effectDuration = 2.5f;
    float d;

    void OnEnable()
    {
        d = effectDuration;
    }

    void Update()
    {
        // The d > 0 guard makes the stop fire only once per enable.
        if (d > 0)
        {
            d -= Time.deltaTime;
            if (d <= 0)
            {
                GetComponent<ParticleSystem>().Stop(true);
                var t = (CFX_Demo_Translate)gameObject.GetComponent("CFX_Demo_Translate");
                if (t !=null)
                    t.enabled = false;
            }
        }
    }
}
