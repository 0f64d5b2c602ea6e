/*
 * NavigationMode is either Auto or Manual, with Auto as value 0.
 */
namespace UnityEngine.UI.Extensions
{

    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
