/*
 * Drives an oil tank after it breaks off. On detach it frees the tank's rigidbody, destroys its
 * shield and starts per-frame updates. After a short safe time, entering any trigger other than a
 * harpoon shot during a level makes it explode, pushing and damaging nearby actors, and a tank
 * that drifts far outside the level is destroyed. The optional shield reports its destruction so
 * the tank knows it no longer has one.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel {
  public class OilTank : MonoListener {
    [SerializeField] Detachable _shield;
    Detachable _tank;
    float _timer;
    /// <summary>
    /// Seconds after detaching during which triggers are ignored; _timer only advances once the
    /// update is registered on detach.
    /// </summary>
    [SerializeField] float _safeTime = 0.5f;
    [SerializeField] float _detachedDrag = 0.7f;

    public bool HasShield => _shield != null;

    [UsedImplicitly]
    void Awake() {
      _tank = GetComponentInParent<Detachable>();
      if (_shield != null) {
        _shield.OnDestroyDetachable += ShieldDestroyed;
      }
      _tank.OnDetach += OnTankDetach;
    }

    public override void OnDestroy() {
      base.OnDestroy();
      if (_tank != null) {
        _tank.OnDetach -= OnTankDetach;
        _tank.DetachRope();
      }

      if (_shield != null) {
        _shield.OnDestroyDetachable -= ShieldDestroyed;
      }
      UnregisterUpdate();
    }

    void OnTankDetach(object sender, EventArgs<Detachable> e) {
      _timer = 0;
      _tank.OnDetach -= OnTankDetach;
      _tank.Rigidbody.drag = _detachedDrag;
      _tank.Rigidbody.isKinematic = false;
      _tank.WasKinematic = false;
      if (_shield != null) {
        Destroy(_shield.gameObject);
      }

      RegisterUpdate();
    }

    void ShieldDestroyed(object sender, EventArgs<Detachable> e) {
      _tank.ShieldAttached = false;
      _shield.OnDestroyDetachable -= ShieldDestroyed;
    }

    public override void OnUpdate() {
      _timer += Time.deltaTime;
      Vector3 posTmp = transform.position;
      posTmp.y = 0;
      // oil tank is not needed anymore
      if (posTmp.sqrMagnitude > 4 * GameView.Instance.LevelView.LevelBoundsSqr) {
        Destroy(_tank.gameObject);
      }
    }

    [UsedImplicitly]
    void OnTriggerEnter(Collider other) {
      // dont explode when not yet detached or when still in safe time
      if (GameView.Instance.CurrentState != GameModel.State.LEVEL || !_tank.IsDetached || _timer < _safeTime ||
          other.GetComponent<HarpoonShotView>() != null) {
        return;
      }

      _tank.DetachRope();

      // explode!
      Destroy(_tank.gameObject);
      var inRange = GameView.Instance.LevelView.ActorManager.GetNearActors(transform.position, PlayerSettings.Tank_Explosion_Radius);
      ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position);
      // The push grows with the squared distance over the squared radius: an actor at half the
      // radius gets a quarter of Tank_Explosion_Force, and one at the radius gets all of it.
      for (var i = inRange.Length - 1; i >= 0; i--) {
        ISkyActorView actorTmp = inRange[i];
        Vector3 forceDir = actorTmp.myTransform.position - transform.position;
        actorTmp.myRigidbody.AddForce(forceDir.normalized * PlayerSettings.Tank_Explosion_Force * forceDir.sqrMagnitude /
          (PlayerSettings.Tank_Explosion_Radius * PlayerSettings.Tank_Explosion_Radius));
        if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT) {
          actorTmp.GotAttackedBy(GameView.Instance.LevelView.Player0, PlayerSettings.Tank_Explosion_Damage, false);
        } else {
          actorTmp.GotAttackedBy(GameView.Instance.LevelView.PlayerCoop, PlayerSettings.Tank_Explosion_Damage, false);
        }
      }
    }
  }
}
