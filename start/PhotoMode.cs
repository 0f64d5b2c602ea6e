using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Start
{
    // Photo mode: the pause screen's button, the photo-mode canvas and the impostor manager.
    public static partial class Scenes
    {
        static partial void BuildPhotoMode()
        {
            new GameObject("ImposterManager").AddComponent<ImposterManager>();
            if (Camera.main.GetComponent<DepthOfField>() == null) Camera.main.gameObject.AddComponent<DepthOfField>();
            Buttons(Object.FindObjectOfType<PauseScreen>(true), "ButtonScreenshotMode");

            var canvas = Screen("PhotoModeCanvas", GameModel.State.SCREENSHOT_SCREEN);
            GameObject panel = canvas.transform.GetChild(0).gameObject;
            panel.SetActive(false);
            var photo = panel.AddComponent<PhotoModeScreen>();
            photo.MinFieldOfView = 10f;
            photo.MaxFieldOfView = 120f;
            photo.RotationSpeedX = photo.RotationSpeedY = 2f;
            photo.MaxElevation = 85f;
            photo.ToolSliderSensitivity = 1f;
            photo.ToolsScrollView = Scroll("Tools", panel.transform, "Loc_DepthOfField");
            photo.FiltersScrollView = Scroll("Filters", panel.transform, "Loc_FilterNone");
            Wire(photo, "CinemachineCamera");
            Buttons(photo, "ButtonBack");
        }

        static ScrollRect Scroll(string name, Transform parent, params string[] items)
        {
            var scroll = Node(name, parent, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.content = Node("Content", scroll.transform).GetComponent<RectTransform>();
            foreach (string item in items) Node(item, scroll.content);
            scroll.verticalScrollbar = Node("Scrollbar", scroll.transform, typeof(Scrollbar)).GetComponent<Scrollbar>();
            return scroll;
        }
    }
}
