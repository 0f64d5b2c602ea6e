namespace Evdarel
{
    // The parts picked in the hangar, by item ID.
    public struct PlaneConstelation
    {
        public string ChassisID;
        public string WingID;
        public string EngineID;
        public string WeaponID;
        public string AlternateWeaponID;
    }
}
