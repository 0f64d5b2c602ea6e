namespace Evdarel.Tooling
{
    // Physics layers by number; 9 is the terrain that shots stop at.
    public enum Layer
    {
        Wall = 9
    }
}
