/*
 * Cloud shape whose scale is read and set as a Vector3.
 */
using UnityEngine;

namespace Evdarel.Cloudicles.CloudShapes
{
    public interface IScaleableShape
    {
        Vector3 Scale { get; set; }
    }
}
