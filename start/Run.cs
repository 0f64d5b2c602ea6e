using Evdarel;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The run's scene parts: the workshop, hangar, game and pause screens (Menus scene) and the
    // level world with the player's plane prefab (Level scene).
    public static partial class Scenes
    {
        static partial void BuildRunScreens()
        {
            var workshop = Screen("WorkshopCanvas", GameModel.State.WORKSHOP);
            Buttons(Wire(Sub<WorkshopScreen>(workshop)), "ButtonStartHangar", "ButtonStartWorkbench", "ButtonStartShop", "ButtonBack");

            var hangarCanvas = Screen("HangarCanvas", GameModel.State.CUSTOMISATION);
            var hangar = Node("HangarScreen", hangarCanvas.transform.GetChild(0).GetChild(0)).AddComponent<HangarScreen>();
            foreach (var f in typeof(HangarScreen).GetFields())
                if (f.FieldType == typeof(LocalizerView)) f.SetValue(hangar, Localized(f.Name, hangar.transform));
            hangar.iconPrefab = Asset(Node("Icon", null, typeof(Image))).GetComponent<RectTransform>();
            Wire(hangar);
            Buttons(hangar, "ButtonStartLevel", "ButtonStartWorkshop");
            hangarCanvas.transform.GetChild(0).gameObject.SetActive(false);
            var mount = new GameObject("PlaneMount_Base");
            mount.SetActive(false);
            Node("GRA-CON", mount.transform);
            mount.AddComponent<DummySkyActor>();
            mount.AddComponent<PlaneCustomizationManager>().turretPrefab = Turret();
            mount.SetActive(true);

            var game = Screen("GameCanvas", GameModel.State.LEVEL, GameModel.State.LEVEL_RISE);
            var gameScreen = Wire(Sub<GameScreen>(game));
            Node("AUTOGEN_HingeCam", game.CameraBackground.transform, typeof(Cinemachine.CinemachineVirtualCamera));
            Node("AUTOGEN_FixedCam", game.CameraBackground.transform, typeof(Cinemachine.CinemachineVirtualCamera));
            gameScreen.gameObject.SetActive(false);

            var pause = Screen("PauseCanvas", GameModel.State.PAUSE);
            var pauseScreen = Wire(Sub<PauseScreen>(pause));
            Buttons(pauseScreen, "ButtonStartLevel", "ButtonShowOptions", "ButtonStartMainMenu");
            pauseScreen.gameObject.SetActive(false);
        }

        static Transform Turret()
        {
            var turret = new GameObject("Turret");
            Node("WE_TU_ME", turret.transform);
            return Asset(turret).transform;
        }

        static partial void BuildRunWorld()
        {
        }
    }
}
