/*
 * Shot view using the standard model and controller, adding nothing.
 */
namespace Evdarel
{
    public sealed class StandardShotView : ShotView<StandardShotModel, StandardShotController>
    {
    }
}
