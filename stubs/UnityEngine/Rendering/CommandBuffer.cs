// Stand-in for Unity's CommandBuffer, Graphics and GraphicsDeviceType (engine stand-in): the
// commands are recorded; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Each command only appends a line of text to a private list, and Graphics.Blit does nothing,
    /// so unlike Unity no texture is allocated, copied or bound.
    /// </summary>
    public enum CameraEvent { BeforeDepthTexture = 0, AfterDepthTexture = 1 }
    public enum BuiltinRenderTextureType { None = 0, CurrentActive = 1, CameraTarget = 2, Depth = 3 }
    public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Direct3D11 = 2, Null = 4, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }

    public struct RenderTargetIdentifier
    {
        readonly BuiltinRenderTextureType m_Type;
        readonly int m_NameID;
        public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; m_NameID = -1; }
        public RenderTargetIdentifier(int nameID) { m_Type = BuiltinRenderTextureType.None; m_NameID = nameID; }
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public override string ToString() => m_NameID >= 0 ? "id " + m_NameID : m_Type.ToString();
    }

    public class CommandBuffer
    {
        readonly List<string> m_Commands = new List<string>();
        public string name { get; set; } = "";

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer) => m_Commands.Add($"GetTemporaryRT {nameID} {width}x{height} {depthBuffer}");
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => m_Commands.Add($"Blit {source} {dest}");
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => m_Commands.Add($"SetGlobalTexture {nameID} {value}");
    }
}

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
