namespace Evdarel.Boid.Behaviors
{
    // A boid behaviour that attacks.
    public interface IBoidAttacker
    {
    }
}
