/*
 * Builds the save system stack: a platform-selected save strategy feeds a SaveSystem over the
 * given or a fresh registrar, and SaveSystemDecorator wraps the result.
 */
using Evdarel.SaveSystem.Registrar;
using Evdarel.SaveSystem.SaveStrategies;

namespace Evdarel.SaveSystem
{
    public static class SaveSystemPlatformFactory
    {
        public static ISaveSystem Create()
        {
            return Create(new SaveablesRegistrar());
        }

        public static ISaveSystem Create(ISaveableRegistrar registrar)
        {
            var strategy = SaveStrategyPlatformFactory.Create();
            var saveSystem = new SaveSystem(registrar, strategy);

            return new SaveSystemDecorator(saveSystem);
        }
    }
}
