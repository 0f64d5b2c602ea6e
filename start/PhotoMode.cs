using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Start
{
    // Photo mode: the pause screen's button (offered in a pause from the level), the photo-mode canvas and the impostor manager.
    public static partial class Scenes
    {
        static partial void BuildPhotoMode()
        {
            new GameObject("ImposterManager").AddComponent<ImposterManager>();
            if (Camera.main.GetComponent<DepthOfField>() == null) Camera.main.gameObject.AddComponent<DepthOfField>();
            var pause = Object.FindObjectOfType<PauseScreen>(true);
            Buttons(pause, "ButtonScreenshotMode");
            // The photo mode is offered in a pause from the level, greyed (its label and underline) in one from the dive or the rise.
            GameObject photoButton = pause.transform.Find("ButtonScreenshotMode").gameObject;
            Node("Label", photoButton.transform, typeof(Text));
            photoButton.AddComponent<DisallowOnDiveAndRise>().LineImage = Node("Line", photoButton.transform, typeof(Image)).GetComponent<Image>();

            var canvas = BackTo(Screen("PhotoModeCanvas", GameModel.State.SCREENSHOT_SCREEN), GameModel.State.PAUSE);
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
            // The run's camera, which the photo mode switches back on.
            photo.CinemachineCamera = Object.FindObjectOfType<GameScreen>(true).GetComponentInParent<UICanvas>(true).CameraBackground.GetComponentInChildren<Cinemachine.CinemachineVirtualCamera>(true);
            Wire(photo);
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
