/*
 * Destroys its game object on request or, when onlyDeactivate is set, hands it back to its
 * particle pool by reparenting and deactivating it.
 */
using UnityEngine;

public class DestroyBridge : MonoBehaviour
{
    [SerializeField]
    private bool onlyDeactivate = false;
    private Evdarel.Particles.ParticlePoolObject ppo;

    void Awake()
    {
        ppo = GetComponent<Evdarel.Particles.ParticlePoolObject>();
    }

    public void DestroyMyGameObject()
    {
        if (!onlyDeactivate)
        {
            Destroy(this.gameObject);
        }
        else
        {
            ppo.SetPoolParent();
            ppo.Deactivate();
        }
    }
}
