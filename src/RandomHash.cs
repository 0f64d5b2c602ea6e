/*
 * Returns pseudo-random values by hashing an ever-increasing counter with one shared XXHash, which
 * is created lazily from a seed built from the current date and time.
 */
using System;

public static class RandomHash {

    private static int hashPosition;
    private static XXHash _instance;

    public static XXHash Instance {
        get {
            return _instance ?? (_instance = new XXHash(GenerateSeed()));
        }
    }

    private static int GenerateSeed() {
        int seed;
        DateTime now = DateTime.Now;
        seed = int.Parse(now.ToString("ddMMyy"));
        int postfix = int.Parse(DateTime.Now.ToString("HHmmss"));
        seed += postfix;
        return seed;
    }

    public static uint Hash() {
        hashPosition++;
        return Instance.GetHash(hashPosition);
    }

    public static int RandomInt(int max) {
        uint v = Hash();
        // The bound is inclusive: RandomInt(5) returns 0 to 5. With int.MaxValue, max++ wraps to a
        // negative number and 0 is returned.
        max++;
        if (max <= 0) {
            return 0;
        }
        int value = (int)(v % max);
        return value;
    }
}
