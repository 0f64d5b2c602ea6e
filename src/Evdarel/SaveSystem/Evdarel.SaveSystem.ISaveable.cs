/*
 * A saveable has a settable unique identifier and migrates MigrationData between a current and a
 * latest version number.
 */
namespace Evdarel.SaveSystem
{
    public interface ISaveable
    {
        string UniqueIdentifier { get; set; }
        MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion);
    }
}
