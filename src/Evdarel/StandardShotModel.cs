/*
 * Shot model with no fields beyond the ShotModel base.
 */
namespace Evdarel
{
    [System.Serializable]
    public class StandardShotModel : ShotModel
    {
    }
}
