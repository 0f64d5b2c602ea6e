/*
 * Holds the string IDs of a player's six equipment slots. EquipmentList builds a new list on every
 * read in the order chassis-slot ID, wing, engine, primary weapon, alternate weapon, skin, keeping
 * null entries for unset slots; editing the returned list does not change the properties.
 */
namespace Evdarel
{
    using System.Collections.Generic;

    public class PlayerEquipment
    {
        public string ChassiID { get; set; }
        public string WingID { get; set; }
        public string EngineID { get; set; }
        public string PrimaryWeaponID { get; set; }
        public string AlternateWeaponID { get; set; }
        public string SkinID { get; set; }

        public List<string> EquipmentList { get { return this.createList(); } }

        private List<string> createList()
        {
            List<string> result = new List<string>();

            result.Add(this.ChassiID);
            result.Add(this.WingID);
            result.Add(this.EngineID);
            result.Add(this.PrimaryWeaponID);
            result.Add(this.AlternateWeaponID);
            result.Add(this.SkinID);

            return result;
        }
    }
}
