/*
 * Plane persona that keeps GenericPlanePersona behaviour unchanged, with no overrides.
 */
using UnityEngine;

namespace Evdarel.AI.Personas
{
    public class DefensivePlanePersona : GenericPlanePersona
    {
        public DefensivePlanePersona()
        {
        }
    }
}
