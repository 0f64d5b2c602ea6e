// Minimal stand-ins of engine-world types (Sprite, Texture, Camera) used by the UI stand-in until they are merged.
namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Camera : Behaviour { }
}
