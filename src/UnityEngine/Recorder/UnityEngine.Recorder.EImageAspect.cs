/*
 * Aspect-ratio names start with x because C# identifiers cannot begin with a digit.
 */
namespace UnityEngine.Recorder {
    public enum EImageAspect {
        x16_9,
        x16_10,
        x19_10,
        x5_4,
        x4_3,
    }
}
