using UnityEngine;

/// <summary>
/// Destroys the object after destroytime seconds have passed on scaled game time.
/// </summary>
public class DestroyRealTime : MonoBehaviour
{
    public float destroytime = 100;
    private float starttime;

    // Use this for initialization
    void Start()
    {
        starttime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > starttime + destroytime)
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
