/*
 * Cloud shape whose rotation is read and set as a Vector3.
 */
using UnityEngine;

namespace Evdarel.Cloudicles.CloudShapes
{
    public interface IRotatableShape
    {
        Vector3 Rotation { get; set; }
    }
}
