// Stand-in for Cinemachine's virtual camera (Cinemachine): holds the targets it aims at and follows.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform CameraComposerTarget { get; set; }
        public Transform CameraTransposerTarget { get; set; }
    }
}
