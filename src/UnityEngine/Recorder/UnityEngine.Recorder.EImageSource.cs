using System;
namespace UnityEngine.Recorder
{
    ///<summary> Source of images to capture. </summary>
    [Flags]
    public enum EImageSource {
        /// <summary>
        /// Each source is a single bit, so sources combine; MainCamera | TaggedCamera is 12.
        /// </summary>
        ActiveCameras = 1,
        SceneView = 2,
        MainCamera = 4,
        TaggedCamera = 8,
        RenderTexture = 16
    }

}
