/*
 * Frame rate is either Variable or Constant, with Variable as the default value 0.
 */
namespace UnityEngine.Recorder {
    public enum FrameRateMode {
        Variable,
        Constant,
    }
}
