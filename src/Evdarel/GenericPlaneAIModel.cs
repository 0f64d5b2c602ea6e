/*
 * Plane model with no fields beyond PlaneAIModel, marked Serializable.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    [Serializable]
    public class GenericPlaneAIModel : PlaneAIModel
    {
    }
}
