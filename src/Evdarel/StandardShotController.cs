/*
 * Binds the shot controller base to StandardShotModel with no added behaviour.
 */
namespace Evdarel
{
    public class StandardShotController : ShotController<StandardShotModel>
    {
    }
}
