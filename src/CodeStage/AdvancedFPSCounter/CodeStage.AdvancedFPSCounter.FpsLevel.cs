/*
 * FPSLevel is a byte-backed enum running from Normal to Warning to Critical.
 */
using UnityEngine;
namespace CodeStage.AdvancedFPSCounter
{
    public enum FPSLevel: byte
    {
        Normal,
        Warning,
        Critical
    }
}
