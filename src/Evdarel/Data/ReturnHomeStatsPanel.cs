namespace Evdarel.Data
{
    // What the run brought home, shown on the return home screen: the same figures as the pause menu's.
    public class ReturnHomeStatsPanel : PauseStatsPanel
    {
    }
}
