// xxHash32 of one int: a fast seeded hash, used as a repeatable random sequence.
public class XXHash
{
    private const uint Prime2 = 2246822519U, Prime3 = 3266489917U, Prime4 = 668265263U, Prime5 = 374761393U;
    private readonly uint seed;

    public XXHash(int seed)
    {
        this.seed = (uint)seed;
    }

    public uint GetHash(int input)
    {
        uint h = seed + Prime5 + 4U;
        h += (uint)input * Prime3;
        h = ((h << 17) | (h >> 15)) * Prime4;
        h ^= h >> 15;
        h *= Prime2;
        h ^= h >> 13;
        h *= Prime3;
        h ^= h >> 16;
        return h;
    }
}
