/*
 * Plays the UI extension examples from parsed input scripts and checks the scroll view's cells,
 * the cooldown button's soft mask, and the VR cursor and toggle. Run plays a script for a given
 * number of seconds. Because script events fire at fixed times, EngineHost.RunSeconds afterwards
 * lets the later events happen before the next check.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;
using Xunit;

namespace Game.Tests
{
    // The UI extension examples, through the start's examples scene and its input script.
    public class ExampleTests
    {
        static void Run(string script, float seconds) => new GameRun(InputScript.Parse(script), true).Run(seconds);

        static (string, float)[] Cells()
        {
            var view = Object.FindObjectOfType<Example01ScrollView>();
            // Only the view's direct children count as cells. Sorting by descending y lists them
            // top to bottom as (label, y) pairs.
            return view.GetComponentsInChildren<Example01ScrollViewCell>().Where(c => c.transform.parent == view.transform)
                .Select(c => (c.GetComponent<Text>().text, c.transform.localPosition.y)).OrderByDescending(c => c.y).ToArray();
        }

        [Fact]
        public void ScrollViewShowsTheFirstItemsAndADragUpScrollsThreeItemsOn() => Isolated.Run(() =>
        {
            // A drag down at the top scrolls nowhere.
            Run("1 mouse 200 540 0 0.5\n1.2 mouse 200 240\n2 mouse 200 540 0 1\n2.5 mouse 200 840", 2f);
            // At 2 s only the first drag, from 540 down to 240, has happened, so the first three
            // cells sit 125 apart starting from 0.
            Assert.Equal(new[] { ("Cell 0", 0f), ("Cell 1", -125f), ("Cell 2", -250f) }, Cells());
            EngineHost.RunSeconds(1f);
            // After the upward drag from 540 to 840 at 2 s, Cell 3 sits at 0 where Cell 0 was,
            // with five cells in view.
            Assert.Equal(new[] { ("Cell 1", 250f), ("Cell 2", 125f), ("Cell 3", 0f), ("Cell 4", -125f), ("Cell 5", -250f) }, Cells());
        });

        [Fact]
        public void CooldownButtonsClickRunsTheSoftMaskCutOffUpOverItsTimeout() => Isolated.Run(() =>
        {
            Run("1 click CooldownButton", 3f);
            var mask = Object.FindObjectOfType<SoftMaskScript>();
            // Two seconds after the click at 1 s, the cut-off is halfway, compared to one decimal
            // place.
            Assert.Equal(0.5f, mask.CutOff, 1);
            EngineHost.RunSeconds(3f);
            // Three seconds later the cut-off has reached 1.
            Assert.Equal(1f, mask.CutOff);
        });

        [Fact]
        public void VRCursorFollowsTheMouseAndAClickOnTheToggleSubmitsIt() => Isolated.Run(() =>
        {
            // A click off the toggle does nothing.
            Run("1 mouse 200 300 0\n2 mouse 960 540\n2.5 mouse 960 540 0", 2f);
            Vector3 cursor = Object.FindObjectOfType<VRCursor>().transform.position;
            // At 2 s the mouse has just moved to the screen centre; the cursor's world position is
            // compared within 1e-4.
            Assert.True(Vector3.Distance(new Vector3(2f, 2f, 5f), cursor) < 1e-4f);
            Assert.Equal(cursor, VRInputModule.cursorPosition);
            // The click at 1 s landed off the toggle, and the centred click at 2.5 s has not
            // happened yet.
            Assert.False(GameObject.Find("VRToggle").GetComponent<Toggle>().isOn);
            EngineHost.RunSeconds(1f);
            Assert.True(GameObject.Find("VRToggle").GetComponent<Toggle>().isOn);
        });
    }
}
