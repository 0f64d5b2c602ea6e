// Stand-in for Unity's Camera (engine stand-in): projections from its transform, field of view
// and the screen size; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public bool useOcclusionCulling = true;
        public float[] layerCullDistances = new float[32];
        float m_Aspect = -1f;
        readonly Dictionary<CameraEvent, List<CommandBuffer>> m_Buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
                return list.ToArray();
            }
        }

        Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;
            set => m_Aspect = value;
        }

        float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(l.z);
            if (Mathf.Abs(h) < 1e-7f) h = 1e-7f;
            return new Vector3(0.5f + l.x / (2f * h * aspect), 0.5f + l.y / (2f * h), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var l = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ViewportToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        public void Render() { }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!m_Buffers.TryGetValue(evt, out List<CommandBuffer> list)) m_Buffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (m_Buffers.TryGetValue(evt, out List<CommandBuffer> list)) list.Remove(buffer);
        }
    }
}
