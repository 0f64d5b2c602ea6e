// Stand-in for the XXHash class (seeded xxHash32 of an int), on System.IO.Hashing's XxHash32.
using System;
using System.IO.Hashing;

public class XXHash
{
    private readonly int seed;

    public XXHash(int seed)
    {
        this.seed = seed;
    }

    public uint GetHash(int buf)
    {
        return XxHash32.HashToUInt32(BitConverter.GetBytes(buf), seed);
    }
}
