// Stand-in for UnityStandardAssets.ImageEffects.DepthOfField (a camera post effect): holds its values.
namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : UnityEngine.MonoBehaviour
    {
        public float focalLength;
        public float focalSize;
    }
}
