/*
 * Depth-first search for the first descendant with an exact name, testing each child before its
 * subtree and before later siblings; returns null if none matches and never tests the starting
 * Transform.
 */
using UnityEngine;

public static class TransformExtensions
{

    public static Transform FindDescendentTransform(this Transform searchTransform, string descendantName)
    {
        Transform foundTransform = null;

        for (int i = 0, iCount = searchTransform.childCount; i < iCount; i++)
        {
            Transform child = searchTransform.GetChild(i);

            if (child.name != descendantName && child.childCount > 0)
            {

                Transform recursiveSearch = child.FindDescendentTransform(descendantName);

                if (recursiveSearch != null)
                {
                    foundTransform = recursiveSearch;
                    break;
                }

                // A subtree without a match moves on to the next sibling.
                continue;

            }

            if (child.name != descendantName && child.childCount == 0) continue;

            foundTransform = child;
            break;

        }
        return foundTransform;
    }

}
