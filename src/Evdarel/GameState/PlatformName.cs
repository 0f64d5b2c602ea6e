/*
 * One bit per platform, so flags combine, e.g. Standalone | PS4 = 1 | 4 = 5; All = ~0 sets every
 * bit.
 */
namespace Evdarel.GameState
{
    [System.Flags]
    public enum PlatformName
    {
        None      = 0,
        Standalone = 1 << 0
        , XboxOne   = 1 << 1
	    , PS4       = 1 << 2
        , Switch    = 1 << 3
        , All       = ~0
    }
}
