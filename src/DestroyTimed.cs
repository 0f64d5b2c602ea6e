/*
 * Adds frame time each Update and, once it passes destroytime, either destroys the object or
 * deactivates it, first returning it to its particle pool when one is attached.
 */
using Evdarel.Particles;
using UnityEngine;

public class DestroyTimed : MonoBehaviour
{
    private float timer;
    public float destroytime = 100;
    public bool onlyDeactivate = true;

    private ParticlePoolObject ppo;

    // Use this for initialization
    void Start ()
    {
        ppo = GetComponent<ParticlePoolObject>();
    }
	
	// Update is called once per frame
	void Update ()
	{
        timer += Time.deltaTime;

        if (timer > destroytime)
        {
            if (onlyDeactivate)
            {
                // Resetting the timer lets a pooled object run a fresh countdown when it is
                // reactivated.
                timer = 0;

                if (ppo != null)
                {
                    ppo.SetPoolParent();
                }

                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
