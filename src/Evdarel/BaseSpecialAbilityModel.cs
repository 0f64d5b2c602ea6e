/*
 * Serializable model data that adds the special ability type to BaseModel.
 */
using Evdarel.Items;

namespace Evdarel
{
    [System.Serializable]
    public class BaseSpecialAbilityModel : BaseModel
    {
        public EngineItemModel.SpecialAbility AbilityType { get; set; }
    }
}
