using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Evdarel;

/// <summary>
/// CLASS VRCursor
/// A collider that can be used as a cursor, e.g. in user interfaces.
/// Follows the scaled mouse position and forwards enter, exit and click events to the VR input module.
/// </summary>
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Moves with the mouse and passes enter, exit and click events for UI colliders to
    /// VRInputModule.
    /// </summary>
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour {
        public float xSens;
        public float ySens;


        Collider currentCollider;
               
        /// <summary>
        /// Mouse pixels are scaled by xSens/ySens and y is shifted down one unit; z is kept so the
        /// cursor stays on its plane.
        /// </summary>
        void Update(){
            Vector3 Pos;
            Pos.x = Input.mousePosition.x * xSens;
            Pos.y = Input.mousePosition.y * ySens -1;
            Pos.z = transform.position.z;
            transform.position = Pos;

            VRInputModule.cursorPosition = transform.position;

            //Mouse click acknowledged by cursor
            if (Input.GetMouseButtonDown(0) && currentCollider){
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }

        }


        void OnTriggerEnter(Collider other){
            VRInputModule.PointerEnter(other.gameObject);
            // Holds only the latest collider entered; any exit clears it.
            currentCollider = other;
        }

        void OnTriggerExit(Collider other){
            VRInputModule.PointerExit(other.gameObject);
            currentCollider = null;
        }
    }
}
