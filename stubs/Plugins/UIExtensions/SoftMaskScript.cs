// Stand-in for Unity UI Extensions' SoftMaskScript (a shader-driven soft mask): holds its cut-off.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        [Range(0, 1)]
        public float CutOff;
    }
}
