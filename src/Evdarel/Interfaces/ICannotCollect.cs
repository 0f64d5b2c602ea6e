namespace Evdarel.Interfaces
{
    // Marks a fish that actors pass over instead of collecting.
    public interface ICannotCollect
    {
    }
}
