/*
 * VersionObject groups a version string with integer build and patch numbers.
 */
namespace CydaNix.Util
{
    public struct VersionObject
    {
        public string Version;
        public int BuildNumber;
        public int PatchNumber;
    }
}
