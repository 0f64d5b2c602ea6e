
/*
 * Plane AI model for static enemies; it adds no settings.
 */
namespace Evdarel {

    [System.Serializable]
    public class StaticAIModel : PlaneAIModel {
	}
}
