/*
 * Extension methods that change one float or color property on a renderer through a
 * MaterialPropertyBlock, and do nothing when the renderer is null.
 */
using UnityEngine;

namespace Assets.Scripts.Statics
{
    public static class PropertyBlockHelpers
    {
        public static void SetFloat(this Renderer renderer, MaterialPropertyBlock propertyBlock, int propertyID, float value)
        {
            if (renderer == null)
                return;

            // The block is first filled with the renderer's current values, so properties already
            // set on it survive; the passed block serves only as scratch storage and is
            // overwritten.
            renderer.GetPropertyBlock(propertyBlock);
            propertyBlock.SetFloat(propertyID, value);
            renderer.SetPropertyBlock(propertyBlock);
        }

        public static void SetColor(this Renderer renderer, MaterialPropertyBlock propertyBlock, int propertyID, Color value)
        {
            if (renderer == null)
                return;

            renderer.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor(propertyID, value);
            renderer.SetPropertyBlock(propertyBlock);
        }
    }
}
