/*
 * Rewired category ids are held as int constants; 4 is unused between Cheat (3) and GameCoop (5).
 */
namespace RewiredConsts {
    public static class Category {
        public const int Default = 0;
        public const int Game = 1;
        public const int UI = 2;
        public const int Cheat = 3;
        public const int GameCoop = 5;
    }
}
