/*
 * Plane model with no fields beyond PlaneAIModel, marked Serializable.
 */
using System;

namespace Evdarel
{
    [Serializable]
    public class GranariaPoliceAIModel : PlaneAIModel
    {
    }
}
