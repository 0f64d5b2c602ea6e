// Stand-in for Cinemachine's virtual camera (Cinemachine): holds the targets it aims at and follows,
// and, as the brain's cut back to it, gives the main camera back the view (its pose under its parent)
// that it had when this camera went off.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform CameraComposerTarget { get; set; }
        public Transform CameraTransposerTarget { get; set; }

        Transform view;
        Vector3 viewPosition;
        Quaternion viewRotation;

        void OnDisable()
        {
            Camera main = Camera.main;
            if (main == null) return;
            view = main.transform;
            viewPosition = view.localPosition;
            viewRotation = view.localRotation;
        }

        void OnEnable()
        {
            if (view == null) return;
            view.localPosition = viewPosition;
            view.localRotation = viewRotation;
        }
    }
}
