// Stand-in for Unity's UI graphics: Graphic, MaskableGraphic, Image, RawImage, Text (UnityEngine.UI).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        /// <summary>
        /// A plain field in this stub, whereas in Unity, setting color marks the graphic for a
        /// redraw.
        /// </summary>
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite;
        public bool preserveAspect;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        string value = string.Empty;

        public int fontSize = 14;
        public bool supportRichText = true;

        public string text
        {
            get { return value; }
            set { this.value = value ?? string.Empty; }
        }
    }
}
