/*
 * GradientMode offers Global or Local, with Global as the default value 0.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientMode
    {
        Global,
        Local
    }
}
