/*
 * Compares ActorType values by equality and hashes each one by its underlying integer value.
 */
using System.Collections.Generic;

public struct ActorTypeComparer : IEqualityComparer<ActorType>
{
    public bool Equals(ActorType x, ActorType y)
    {
        return x == y;
    }

    public int GetHashCode(ActorType obj)
    {
        return (int) obj;
    }
}
