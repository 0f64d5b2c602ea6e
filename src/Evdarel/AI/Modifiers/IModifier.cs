namespace Evdarel.AI.Modifiers
{
    // A rule that changes how an AI treats others, such as TitForTat.
    public interface IModifier
    {
    }
}
