namespace UnityEngine.Recorder
{
    /// <summary>
    /// Stages during a session (start/en) and during a frame during recording
    /// </summary>
    public enum ERecordingSessionStage
    {
        /// <summary>
        /// SessionCreated is declared last, so its value is 5, above EndRecording's 4.
        /// </summary>
        BeginRecording,
        NewFrameStarting,
        NewFrameReady,
        FrameDone,
        EndRecording,
        SessionCreated,
    }
}
