/*
 * Rewired player ids are held as int constants with friendly-name attributes. Player0 to Player3
 * take 0 to 3, while System uses 9999999, far outside that range.
 */
namespace RewiredConsts {
    public static class Player {
        [global::Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"System")]
        public const int System = 9999999;
        [global::Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"Player0")]
        public const int Player0 = 0;
        [global::Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"Player1")]
        public const int Player1 = 1;
        [global::Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"Player2")]
        public const int Player2 = 2;
        [global::Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"Player3")]
        public const int Player3 = 3;
    }
}
