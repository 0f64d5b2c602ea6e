/*
 * Pairs an anchor transform with the object's own transform.
 */
using UnityEngine;

public interface IFollowTransform
{
    Transform AnchorTransform { get; }
    Transform MyTransform { get; }
}
