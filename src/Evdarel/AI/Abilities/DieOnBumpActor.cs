/*
 * Kills its own actor on entering a trigger with another sky actor, dealing damage equal to its
 * current health with the other actor as attacker. When the own actor is a FishAIView and a death
 * clip is set, the fish's own death particles are held back for that hit and a FishDeath particle
 * is spawned at the other actor instead, with its audio replaced by the clip.
 */
using Actors.AI;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

using FractionMatrix = Actors.AI.FractionMatrix;

namespace Evdarel.AI.Abilities
{
    public class DieOnBumpActor : MonoBehaviour
    {
        [SerializeField] bool _countFriends;
        [SerializeField] AudioClip _deathAudio;

        ISkyActorView _actor;

        [UsedImplicitly]
        void Awake()
        {
            _actor = GetComponent<ISkyActorView>();
        }

        [UsedImplicitly]
        void OnTriggerEnter(Collider other)
        {
            var skyActorView = other.gameObject.GetComponent<ISkyActorView>();
            // FractionMatrix decides friendship from the two actor types; with _countFriends set,
            // friends are killed on contact too.
            if (skyActorView != null && (_countFriends || !FractionMatrix.Instance.CheckForFriend(_actor.ActorType, skyActorView.ActorType)))
            {
                var fish = _actor as FishAIView;
                if (fish != null && _deathAudio != null)
                {
                    // The flag is off only around the killing call and is restored right after, so
                    // later deaths of this fish spawn their particles again.
                    fish.SpawnParticlesOnDeath = false;
                    _actor.GotAttackedBy(skyActorView, _actor.CurrentHealth);
                    var obj = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.FishDeath, skyActorView.myTransform.position, null);
                    var audio = obj.GetComponent<AudioSource>();
                    audio.Stop();
                    audio.PlayOneShot(_deathAudio);
                    fish.SpawnParticlesOnDeath = true;
                }
                else
                {
                    _actor.GotAttackedBy(skyActorView, _actor.CurrentHealth);
                }
            }
        }
    }
}
