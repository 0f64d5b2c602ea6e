namespace UnityEngine.Recorder.Input
{
    /// <summary>
    /// List of supersampling captures made to produce one output frame, when using a Render Texture as a target output.
    /// </summary>
    public enum ESuperSamplingCount
    {
        /// <summary>
        /// Each value equals its sample count; no member is 0, so default(ESuperSamplingCount) is
        /// unnamed.
        /// </summary>
        x1 = 1,
        x2 = 2,
        x4 = 4,
        x8 = 8,
        x16 = 16
    }

}
