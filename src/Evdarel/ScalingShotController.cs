/*
 * Binds the shot controller base to ScalingShotModel with no added behaviour.
 */
namespace Evdarel
{
    public class ScalingShotController : ShotController<ScalingShotModel>
    {
    }
}
