/*
 * OperationMode is a byte-backed enum where Disabled is 0, then Background and Normal.
 */
using UnityEngine;
namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode : byte  {Disabled, Background, Normal}
}
