/*
 * Exposes the damage dealt per particle.
 */
namespace Evdarel.Interfaces
{
	public interface IParticleDamage
	{
		float DamagePerParticle { get; }
	}
}
