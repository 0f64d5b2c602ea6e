/*
 * Debug overlay that finds a child Text in Awake and smooths the unscaled frame time in each
 * Update. On each OnGUI call it rewrites that Text with the frame time, frames per second,
 * allocated and reserved memory in megabytes, and the screen resolution.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;
namespace Evdarel.Utilities.DebugTools {
    public class DeviceInfoDisplay : MonoBehaviour{

        private float _deltaTime;
        Text _text;
        
        [UsedImplicitly]
        void Awake() {
            _text= this.GetComponentInChildren<Text>();
        }

        [UsedImplicitly]
        void Update() {
            // Exponential moving average that gives each new sample 10% weight: a smoothed 16 ms
            // and a 26 ms frame give 17 ms.
            _deltaTime += (Time.unscaledDeltaTime - _deltaTime) * 0.1f;
        }

        [UsedImplicitly]
        void OnGUI() {
            var msec = _deltaTime * 1000.0f;
            var fps =  1.0f / _deltaTime;
            string text = string.Format("Speed: {0:0.0} ms ({1:0.} fps)", msec, fps);
            
            text += string.Format("\tTotalMemory: {0:0.0}MB, ReservedMemory: {1:0.0}MB, UnusedReservedMemory: {2:0.0}MB, Resolution: {3}:{4}", 
                Profiler.GetTotalAllocatedMemoryLong() / 1048576.0f,
                Profiler.GetTotalReservedMemoryLong() / 1048576.0f,
                Profiler.GetTotalUnusedReservedMemoryLong() / 1048576.0f,
                Screen.currentResolution.width, Screen.currentResolution.height
            );

            _text.text = text;
        }
    }
}
