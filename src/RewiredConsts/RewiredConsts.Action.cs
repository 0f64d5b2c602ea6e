/*
 * These are Rewired action ids held as int constants. Each carries an ActionIdFieldInfo attribute
 * with its category name and friendly name. The entries fall under four category names: UI
 * Navigation, Flying around, Cheat and GameCoop. No two fields share an id, but the ids are
 * neither contiguous nor in declaration order, so code must use these names rather than positions.
 */
namespace RewiredConsts {
    /// <summary>
    /// Const ints are copied into referencing code at compile time, so a changed id only takes
    /// effect there after that code is rebuilt.
    /// </summary>
    public static class Action {
        /// <summary>
        /// UISubmit and UICancel take ids 0 and 1. GameCoop later reuses the friendly names Submit
        /// and Cancel under different ids.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"Submit")]
        public const int UISubmit = 0;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"Cancel")]
        public const int UICancel = 1;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"NextTab")]
        public const int NextTab = 2;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"PreviousTab")]
        public const int PreviousTab = 3;
        /// <summary>
        /// ScrollVertical jumps to 6, so ids 4 and 5 are not used by this class.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"ScrollVertical")]
        public const int ScrollVertical = 6;
        /// <summary>
        /// Craft, Reset, NextPage and PreviousPage form the consecutive run 21 to 24.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"Craft")]
        public const int Craft = 21;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"Reset")]
        public const int Reset = 22;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"NextPage")]
        public const int NextPage = 23;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"PreviousPage")]
        public const int PreviousPage = 24;
        /// <summary>
        /// These friendly names contain spaces and differ from the field names. Code refers to the
        /// field names, which are unaffected by the friendly text.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"UI horizontal navigation")]
        public const int UIHorizontal = 29;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"UI vertical navigation")]
        public const int UIVertical = 30;
        /// <summary>
        /// UIConfirm (id 34) is a separate id from UISubmit (id 0), even though both sit in UI
        /// Navigation.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"UIConfirm")]
        public const int UIConfirm = 34;
        /// <summary>
        /// MouseLookX and MouseLookY are filed under UI Navigation but take ids 51 and 52, next to
        /// the Cheat stick axes.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"MouseLookX")]
        public const int MouseLookX = 51;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"UI Navigation", friendlyName = @"MouseLookY")]
        public const int MouseLookY = 52;
        /// <summary>
        /// From here on, Flying around friendly names are uppercase strings prefixed DYN_CONTROLS_.
        /// MoveHorizontal is 32 and MoveVertical is 31, the reverse of their declaration order.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_MOVEHORIZONTAL")]
        public const int MoveHorizontal = 32;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_MOVEVERTICAL")]
        public const int MoveVertical = 31;
        /// <summary>
        /// The aim axes use 10 and 11, well below the move axes at 31 and 32.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_AIMHORIZONTAL")]
        public const int AimHorizontal = 10;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_AIMVERTICAL")]
        public const int AimVertical = 11;
        /// <summary>
        /// ShootWeapon through ReelIn form the consecutive run 14 to 20.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_SHOOTWEAPON")]
        public const int ShootWeapon = 14;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_SHOOTHARPOON")]
        public const int ShootHarpoon = 15;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_SWITCHWEAPON")]
        public const int SwitchWeapon = 16;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_INTERACTION")]
        public const int Interaction = 17;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_SPECIALABILITY")]
        public const int SpecialAbility = 18;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_RETURNHOME")]
        public const int ReturnHome = 19;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_REELIN")]
        public const int ReelIn = 20;
        /// <summary>
        /// Pause (id 33) sits outside that run and is distinct from GameCoop's PauseGame at 60.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Flying around", friendlyName = @"DYN_CONTROLS_PAUSE")]
        public const int Pause = 33;
        /// <summary>
        /// The Cheat category covers 35 to 50 consecutively, then continues with 53 and 54 for the
        /// two stick axes.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"DPadUp")]
        public const int DPadUp = 35;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"DPadRight")]
        public const int DPadRight = 36;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"DPadDown")]
        public const int DPadDown = 37;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"DPadLeft")]
        public const int DPadLeft = 38;
        /// <summary>
        /// Fields A, X, Y and B hold 39 to 42, in that declaration order.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"A")]
        public const int A = 39;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"X")]
        public const int X = 40;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"Y")]
        public const int Y = 41;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"B")]
        public const int B = 42;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"LB")]
        public const int LB = 43;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"RB")]
        public const int RB = 44;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"LT")]
        public const int LT = 45;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"RT")]
        public const int RT = 46;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"Select")]
        public const int Select = 47;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"Start")]
        public const int Start = 48;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"LeftStick")]
        public const int LeftStick = 49;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"RightStick")]
        public const int RightStick = 50;
        /// <summary>
        /// LeftStickAxis and RightStickAxis take 53 and 54, right after the MouseLook ids 51 and
        /// 52.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"LeftStickAxis")]
        public const int LeftStickAxis = 53;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"Cheat", friendlyName = @"RightStickAxis")]
        public const int RightStickAxis = 54;
        /// <summary>
        /// GameCoop ids run consecutively from 55 to 60, the highest ids in this class.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"GameCoop", friendlyName = @"StickX")]
        public const int StickX = 55;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"GameCoop", friendlyName = @"StickY")]
        public const int StickY = 56;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"GameCoop", friendlyName = @"Interact")]
        public const int Interact = 57;
        /// <summary>
        /// Submit and Cancel repeat the UI Navigation friendly names but map to 58 and 59, not 0
        /// and 1.
        /// </summary>
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"GameCoop", friendlyName = @"Submit")]
        public const int Submit = 58;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"GameCoop", friendlyName = @"Cancel")]
        public const int Cancel = 59;
        [global::Rewired.Dev.ActionIdFieldInfo(categoryName = @"GameCoop", friendlyName = @"PauseGame")]
        public const int PauseGame = 60;
    }
}
