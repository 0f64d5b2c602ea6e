// Stand-in for Unity's immediate-mode GUI (GUILayout, GUIStyle, Event) and Gizmos (engine
// stand-in): nothing is drawn; a text field hands back its text.
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; internal set; }
        public KeyCode keyCode;
        public bool isKey { get; internal set; }
    }

    public class GUIStyle
    {
        public bool richText;
    }

    public static class GUILayout
    {
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void Box(string text) { }
        public static void Label(string text) { }
        /// <summary>
        /// Only the passed text comes back, cut to its first maxLength characters when longer; no
        /// typing ever changes it.
        /// </summary>
        public static string TextField(string text, int maxLength) => text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
