/*
 * Key-value preference store for ints, floats and strings, with key checks, deletion and Save; the
 * defaults declared here apply when callers omit them through this interface.
 */
namespace Evdarel.AbstractPlayerPrefs
{
    public interface IPlayerPrefs
    {
        void SetInt(string key, int value);
        int GetInt(string key, int defaultValue = 0);
        void SetFloat(string key, float value);
        float GetFloat(string key, float defaultValue = 0);
        void SetString(string key, string value);
        string GetString(string key, string defaultValue = @"""""""");
        bool HasKey(string key);
        void DeleteKey(string key);
        void DeleteAll();
        void Save();
    }
}
