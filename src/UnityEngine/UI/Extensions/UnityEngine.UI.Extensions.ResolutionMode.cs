/*
 * ResolutionMode chooses None, PerSegment or PerLine resolution handling.
 */
namespace UnityEngine.UI.Extensions
{
    public enum ResolutionMode
    {
        None,
        PerSegment,
        PerLine
    }
}
