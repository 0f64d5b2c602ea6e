/*
 * Binds the shot controller base to IndestructibleShotModel with no added behaviour.
 */
namespace Evdarel
{
    public class IndestructibleShotController : ShotController<IndestructibleShotModel>
    {
    }
}
