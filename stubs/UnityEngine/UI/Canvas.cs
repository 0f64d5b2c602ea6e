// Stand-in for Unity's Canvas (UnityEngine) and CanvasScaler (UnityEngine.UI).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float scaleFactor = 1f;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
