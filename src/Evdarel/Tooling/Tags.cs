/*
 * Keeps the tag strings used in scene comparisons in one place, so a check can use a constant
 * instead of a literal. Each value must match a tag defined in the project exactly.
 */
namespace Evdarel.Tooling
{
    // The scene tags the code compares against.
    public static class Tags
    {
        public const string Player = "Player";
        public const string Enemy = "Enemy";
        public const string Fisher = "Fisher";
        public const string FortuneHunter = "FortuneHunter";
        public const string SmallFish = "SmallFish";
        public const string Shot = "Shot";
        public const string Detachable = "Detachable";
        public const string GasTank = "GasTank";
        public const string CoopShield = "CoopShield";
        public const string Spindrone = "Spindrone";
    }
}
