/*
 * Asset that holds two shader references, one for a GPU geometry path and one for a CPU path.
 */
using UnityEngine;

namespace Evdarel.Cloudicles.Shaders
{
    [CreateAssetMenu(fileName = "CloudShaderDefinition", menuName = "☼ Evdarel/Cloudicles/Shader Definition")]
    public class CloudicleShaderDefinition : ScriptableObject
    {
        public Shader GPUGeometryShader;
        public Shader CPUShader;
    }
}
