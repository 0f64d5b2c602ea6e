namespace Evdarel.Data
{
    // An actor in the encyclopedia: enemies, police, drones and bosses.
    public interface IEncyclopediaEnemyEntry : IEncyclopediaEntry
    {
    }

    public interface IEncyclopediaBossEntry : IEncyclopediaEnemyEntry
    {
    }
}
