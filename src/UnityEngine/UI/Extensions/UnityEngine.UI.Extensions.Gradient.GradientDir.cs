/*
 * GradientDir offers vertical, horizontal, or either diagonal direction.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }
}
