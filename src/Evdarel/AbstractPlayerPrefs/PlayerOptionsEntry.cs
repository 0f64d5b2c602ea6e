/*
 * Holds one named option with three separate value slots, int, string and float. Each public
 * constructor sets the key and one slot and leaves the others at their defaults (0, null, 0f). The
 * Set methods replace a single slot and never change the key, so one entry can carry values of all
 * three types.
 */
using System;

namespace Evdarel.AbstractPlayerPrefs
{
    [Serializable]
    public class PlayerOptionsEntry
    {
        private PlayerOptionsEntry() { }

        public PlayerOptionsEntry(string eKey, int eValue)
        {
            this.EntryKey = eKey;
            this.EntryIntValue = eValue;
        }

        public PlayerOptionsEntry(string eKey, string eValue)
        {
            this.EntryKey = eKey;
            this.EntryStringValue = eValue;
        }

        public PlayerOptionsEntry(string eKey, float eValue)
        {
            this.EntryKey = eKey;
            this.EntryFloatValue = eValue;
        }

        public string EntryKey { get; private set; }
        public int EntryIntValue { get; private set; }
        public string EntryStringValue { get; private set; }
        public float EntryFloatValue { get; private set; }

        public void SetInt(int i)
        {
            this.EntryIntValue = i;
        }

        public void SetString(string s)
        {
            this.EntryStringValue = s;
        }

        public void SetFloat(float f)
        {
            this.EntryFloatValue = f;
        }
    }
}
