// Stand-in for Unity's Camera (engine stand-in): projections from its transform, field of view
// and the screen size; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Maps points between world, viewport and screen from the transform, field of view and pixel
    /// size. Unlike Unity, Render draws nothing.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public bool useOcclusionCulling = true;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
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

        Vector2 Pixels => targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : Pixels.y > 0f ? Pixels.x / Pixels.y : 1f;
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

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Pixels.x, v.y * Pixels.y, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / Pixels.x, position.y / Pixels.y, position.z));

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        public void Render() { }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            depthTextureMode = other.depthTextureMode;
            useOcclusionCulling = other.useOcclusionCulling;
            renderingPath = other.renderingPath;
            layerCullDistances = (float[])other.layerCullDistances.Clone();
            m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// Unity runs the buffer at this event on every render, while here it only sits in a list
        /// that nothing reads.
        /// </summary>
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
