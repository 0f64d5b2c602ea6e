/*
 * Defines four shared save-type keys, each created once from a fixed name, for use in save, load
 * and delete calls.
 */
using Evdarel.SaveSystem.SType;

namespace Evdarel.SaveSystem
{
    public static class SaveTypes
    {
        public static readonly SaveType Player = new SaveType("Player");
        public static readonly SaveType Fish = new SaveType("Fish");
        public static readonly SaveType Micromissions = new SaveType("Micromissions");
        public static readonly SaveType Inventory = new SaveType("Inventory");
    }
}
