namespace Evdarel.MicroMissions
{
    // What a mission asks before it starts; the missions here ask nothing.
    [System.Serializable]
    public class MMRequirements
    {
    }
}
