/*
 * Binds this save state to the singleton save system before base startup.
 */
namespace Evdarel.SaveSystem
{
  public class AirheartSaveStat : SaveState
  {
    protected override void Start()
    {
      this.SaveSystem = SingletonSaveSystem.Instance;
      base.Start();
    }
  }
}
