using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;

namespace Start
{
    // The UI extension examples' scene, opened alone by the start's "examples" argument as the
    // engine opens an example scene: the fancy scroll view, the cooldown button with its soft-mask
    // effect and the VR cursor over a world-space toggle.
    public static partial class Scenes
    {
        static partial void BuildExamples()
        {
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<VRInputModule>();
            var canvas = Node("ExamplesCanvas", null, typeof(Canvas));

            // Example 01: twenty cells in a view 500 high, five cell templates under "shops".
            var view = Node("ScrollView", canvas.transform);
            ((RectTransform)view.transform).sizeDelta = new Vector2(300f, 500f);
            var controller = view.AddComponent<ScrollPositionController>();
            var scrollView = view.AddComponent<Example01ScrollView>();
            Transform shops = Node("shops", view.transform).transform;
            for (int i = 0; i < 5; i++)
            {
                var cell = Node("Cell", shops, typeof(Text)).AddComponent<Example01ScrollViewCell>();
                typeof(Example01ScrollViewCell).GetField("message", Fields).SetValue(cell, cell.GetComponent<Text>());
            }
            typeof(Example01ScrollView).GetField("shops", Fields).SetValue(scrollView, shops);
            typeof(Example01ScrollView).GetField("scrollPositionController", Fields).SetValue(scrollView, controller);
            typeof(FancyScrollView<Example01CellDto>).GetField("cellInterval", Fields).SetValue(scrollView, 0.25f);
            typeof(FancyScrollView<Example01CellDto>).GetField("cellOffset", Fields).SetValue(scrollView, 0.5f);
            typeof(Example01Scene).GetField("scrollView", Fields).SetValue(Node("Example01Scene", null).AddComponent<Example01Scene>(), scrollView);

            // Example 05: a four-second cooldown button whose soft mask's cut-off follows it.
            var cooldown = Node("CooldownButton", canvas.transform, typeof(Button)).AddComponent<CooldownButton>();
            cooldown.CooldownTimeout = 4f;
            var effect = Node("CooldownEffect", cooldown.transform, typeof(SoftMaskScript)).AddComponent<CooldownEffect_SAUIM>();
            effect.cooldown = cooldown;

            // The VR cursor follows the mouse (a pixel is 0.01 units) onto the toggle's collider at
            // the screen's middle; a mouse click there submits the toggle.
            var cursor = new GameObject("VRCursor", typeof(SphereCollider), typeof(Rigidbody)).AddComponent<VRCursor>();
            cursor.xSens = cursor.ySens = 0.01f;
            cursor.transform.position = new Vector3(0f, 0f, 5f);
            cursor.GetComponent<SphereCollider>().isTrigger = true;
            cursor.GetComponent<Rigidbody>().isKinematic = true;
            var toggle = Node("VRToggle", Node("VRCanvas", null, typeof(Canvas)).transform, typeof(Toggle), typeof(BoxCollider));
            toggle.transform.position = new Vector3(9.6f, 4.4f, 5f);
            toggle.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
            toggle.GetComponent<Toggle>().isOn = false;
        }

        static string _examplesShown;

        // What the examples show, printed when it changes: the shown cells from the top, the
        // cooldown's soft-mask cut-off, and the VR cursor with the toggle's state.
        public static void ShowExamples()
        {
            var view = UnityEngine.Object.FindObjectOfType<Example01ScrollView>();
            if (view == null) return;
            var cells = view.GetComponentsInChildren<Example01ScrollViewCell>().Where(c => c.transform.parent == view.transform)
                .OrderByDescending(c => c.transform.localPosition.y).Select(c => c.GetComponent<Text>().text);
            var cursor = UnityEngine.Object.FindObjectOfType<VRCursor>().transform.position;
            string shown = FormattableString.Invariant($"[example] cells {string.Join(", ", cells)} | cut-off {UnityEngine.Object.FindObjectOfType<SoftMaskScript>().CutOff:0.0} | cursor ({cursor.x:0.0}, {cursor.y:0.0}) toggle {(GameObject.Find("VRToggle").GetComponent<Toggle>().isOn ? "on" : "off")}");
            if (shown == _examplesShown) return;
            _examplesShown = shown;
            Console.WriteLine(shown);
        }
    }
}
