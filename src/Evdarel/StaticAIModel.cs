using Evdarel.Core.PowerUps.Mods;

namespace Evdarel {

    [System.Serializable]
    public class StaticAIModel : PlaneAIModel {
	}
}
