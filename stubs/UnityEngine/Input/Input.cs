// Stand-in for Unity's legacy Input and KeyCode (engine stand-in): a small device state that the
// host or a test sets through EngineHost; press edges count for the frame that first sees them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Space = 32, N = 110, R = 114,
        RightShift = 303, LeftShift = 304, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        sealed class Key
        {
            public bool held;
            public int downFrame = -1;
        }

        static readonly Dictionary<KeyCode, Key> s_Keys = new Dictionary<KeyCode, Key>();
        static int s_AnyDownFrame = -1;
        /// <summary>
        /// Only the host sets this, and it stays at zero until then, whereas Unity reports the real
        /// pointer position each frame.
        /// </summary>
        public static Vector3 mousePosition { get; internal set; }

        static Key Get(KeyCode k)
        {
            if (!s_Keys.TryGetValue(k, out Key key)) s_Keys[k] = key = new Key();
            return key;
        }

        internal static void Set(KeyCode k, bool held)
        {
            Key key = Get(k);
            if (held && !key.held) key.downFrame = s_AnyDownFrame = Time.frameCount + 1;
            key.held = held;
        }

        public static bool GetKey(KeyCode key) => Get(key).held;
        public static bool GetKeyDown(KeyCode key) => Get(key).held && Get(key).downFrame == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => s_AnyDownFrame == Time.frameCount;
    }

    public static partial class EngineHost
    {
        public static void SetKey(KeyCode key, bool down) => Input.Set(key, down);
        public static void SetMouseButton(int button, bool down) => Input.Set(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
    }
}
