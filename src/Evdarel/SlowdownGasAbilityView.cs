/*
 * Timed ability that, for player owners, spawns a gas particle effect three units ahead of the
 * ship model turner, parents it to the owner and configures it from the model. Each
 * SlowdownGasParticleCollider under it gets the owner and friction, and each child ParticleSystem
 * is stopped, given the emission duration and gas lifetime, set not to loop and restarted.
 * Non-player owners get no gas.
 */
using UnityEngine;
using Evdarel;
using Evdarel.Items;

using Evdarel.Particles;

namespace Evdarel
{
	public class SlowdownGasAbilityView : TimeBasedSpecialAbilityView<SlowdownGasAbilityModel, BaseController<SlowdownGasAbilityModel>>
	{
	    private GameObject myGasEffect;

	    public SlowdownGasAbilityView(ISkyActorView owner) : base(owner)
	    {
	        Model.AbilityType = EngineItemModel.SpecialAbility.SLOWDOWNGAS;
	    }

	    public override void OnActivateAbility()
	    {
	        base.OnActivateAbility();

	        if (Owner.ActorType == ActorType.Player)
	        {
	            PlayerView playerView = Owner as PlayerView;

	            var position = playerView.transform.position + playerView.Movement.shipModelTurner.transform.forward * 3;

	            myGasEffect = ParticleSpawner.Instance.RequestParticleWithReference(
	                    ParticleSpawner.ParticleType.SlowDownGas, position, Owner.myTransform
	            );

	            // Position is set again and the parent attached with worldPositionStays true, so
	            // the spawn point is kept while the effect follows the owner.
	            myGasEffect.transform.position = position;
	            myGasEffect.transform.SetParent(Owner.myTransform, true);
	            myGasEffect.transform.localRotation = Quaternion.identity;

	            // Pooled one second after the last particle can expire: 5 + 7 + 1 = 13 seconds
	            // with defaults.
	            myGasEffect.GetComponent<PoolAfterTime>().PoolTime = Model.GasLifeTime + Model.Emissionduration + 1;

	            SlowdownGasParticleCollider[] collider = myGasEffect.GetComponentsInChildren<SlowdownGasParticleCollider>();

	            foreach (var col in collider)
	            {
	                col.SetOwner(Owner);
	                col.SlowDownFriction = Model.Friction;
	            }

	            ParticleSystem[] sys = myGasEffect.GetComponentsInChildren<ParticleSystem>();
	            foreach (var system in sys)
	            {
	                // Stopped first because a ParticleSystem's main duration can only be changed
	                // while it is not playing.
	                system.Stop();

	                var main = system.main;
	                main.duration = Model.Emissionduration;
	                main.startLifetime = Model.GasLifeTime;
	                main.loop = false;
	                
	                system.Play();
	            }
	        }
	    }
	}
}
