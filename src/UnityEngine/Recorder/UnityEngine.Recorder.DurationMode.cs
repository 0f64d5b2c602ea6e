/*
 * DurationMode selects how long recording runs: manual, a single frame, a frame interval or a time
 * interval.
 */
namespace UnityEngine.Recorder {
    public enum DurationMode {
        Manual,
        SingleFrame,
        FrameInterval,
        TimeInterval,
    }
}
