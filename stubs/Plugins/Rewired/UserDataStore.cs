// Stand-in for Rewired's user data store (Rewired plug-in stand-in): keeps the players' controller
// maps in PlayerPrefs; maps load their saved bindings when they are made.
using UnityEngine;

namespace Rewired.Data
{
    public class UserDataStore
    {
        public void Save()
        {
            foreach (var p in ReInput.AllPlayers)
                foreach (var m in p.controllers.maps.all) PlayerPrefs.SetString(Key(m), m.Save());
            PlayerPrefs.Save();
        }

        internal static void Load(ControllerMap map)
        {
            if (PlayerPrefs.HasKey(Key(map))) map.Load(PlayerPrefs.GetString(Key(map)));
        }

        static string Key(ControllerMap map)
        {
            return "rewired." + map.player.name + "." + map.controllerType + "." + map.categoryId;
        }
    }
}
