/*
 * Locked or unlocked state with explicit values 0 and 1, so stored numbers stay fixed.
 */
using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Framework.Events
{
    // Enums
    public enum LockState
    {
        Locked = 0,
        Unlocked = 1
    }
}
