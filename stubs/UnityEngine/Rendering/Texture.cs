// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite (engine stand-in): textures
// keep their size and settings; nothing is drawn, so there are no pixels to read back.
namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        static Texture2D s_White;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D whiteTexture => s_White != null ? s_White : s_White = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" };

        /// <summary>
        /// Empty here; Unity copies pixels from RenderTexture.active into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Uploads nothing here; Unity sends the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public bool useMipMap;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Always reports success here without making any GPU resource.
        /// </summary>
        public bool Create() => true;
    }

    public class Sprite : Object
    {
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        public Bounds bounds => new Bounds(new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f),
            new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { name = texture != null ? texture.name : "", m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit };
    }
}
