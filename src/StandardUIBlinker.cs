/*
 * Each frame sets the alpha of a white color to sin(time × speed), which ranges from -1 to 1;
 * subclasses read Col and apply it.
 */
using UnityEngine;

public class StandardUIBlinker : MonoBehaviour, IUIBlinker 
{
    [SerializeField]
    float speed;
    public float Speed {
        get {
            return speed;
        }
    }

    Color col = Color.white;
    public Color Col {
        get {
            return col;
        }
    }

    public virtual void Update() {
        col.a = Mathf.Sin(Time.time * Speed);
    }

    public void SetSpeed(float newSpeed) {
        speed = newSpeed;
    }

}
