/*
 * Registers this energy core with the boss in Start and deregisters it on destroy. Detach and
 * damage settings pass through to the Detachable component.
 */
using UnityEngine;

public class BossWhaleEnergyCore : MonoBehaviour {
    [SerializeField]
    private BossSSWhaleStateController myBoss;
    private Evdarel.Detachable detachable;

    private void Awake() {
        detachable = GetComponent<Evdarel.Detachable>();
    }

    private void Start() {
        myBoss.RegisterEnergyCore(this);

    }

    public void SetDamageBomb(float damage) {
        detachable.DamageOnDetache = damage;
    }

    private void OnDestroy() {
        if (transform.parent != null) {
            // When parented, this needs at least three ancestor levels; it deactivates the
            // great-grandparent object.
            transform.parent.parent.parent.gameObject.SetActive(false);
        }
        myBoss.LooseEnergyCore(this);
    }

    /// <summary>
    /// The default of -1 is passed unchanged to InstantDetach.
    /// </summary>
    public void Detach(float damageOnDetach = -1)
    {
        detachable.InstantDetach(damageOnDetach);
    }
}
