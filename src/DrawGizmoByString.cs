using UnityEngine;


public class DrawGizmoByString : MonoBehaviour

{
#if UNITY_EDITOR
    void OnDrawGizmos()

    {
        if (string.IsNullOrEmpty(name))
            return;

        Gizmos.color = new Color(1, 0, 0, 1);
        Gizmos.DrawSphere(transform.position, 200);
        Gizmos.color = Color.white;
        Gizmos.DrawIcon(transform.position, name);
    }
#endif
}
