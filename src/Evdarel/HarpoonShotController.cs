/*
 * Binds the shot controller base to HarpoonShotModel with no added behaviour.
 */
namespace Evdarel
{
    public class HarpoonShotController : ShotController<HarpoonShotModel>
    {
    }
}
