namespace UnityEngine.Recorder
{
    /// <summary>The format of the output file.</summary>
    public enum PNGRecordeOutputFormat
    {
        /// <summary>
        /// PNG is 0, so an unset field selects PNG.
        /// </summary>
        PNG,
        JPEG,
        EXR,
    }
}
