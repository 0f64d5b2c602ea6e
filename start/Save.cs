using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The save system's scene parts: the save/load indicator and the story panel that a new game opens.
    public static partial class Scenes
    {
        static partial void BuildMetaScreens()
        {
            var indicator = Screen("SaveLoadCanvas").gameObject.AddComponent<SaveLoadIndicator>();
            Wire(indicator);
            typeof(SaveLoadIndicator).GetField("_minIndicatorVisible", Fields).SetValue(indicator, 1f);

            var panel = Node("StoryScreenPanel", Node("StoryCanvas", null, typeof(Canvas)).transform).AddComponent<StoryScreenPanel>();
            panel.BlackScreen = Node("BlackScreen", Node("Fade", panel.transform).transform, typeof(Image)).GetComponent<Image>();
            typeof(StoryScreenPanel).GetField("FadeToBlackEasing", Fields).SetValue(panel, AnimationCurve.Linear(0f, 0f, 1f, 1f));
            // A half-second fade, so the tutorial story, asked for halfway through the 3 s launch, shows before the launch ends.
            typeof(StoryScreenPanel).GetField("FadeToBlackDuration", Fields).SetValue(panel, 0.5f);
            var story = Node("TitleStory", panel.transform).AddComponent<StoryContainer>();
            story.StoryType = StoryPanelTypeEnum.TITLE_STORY;
            for (int i = 0; i < 2; i++)
                Node("Text", Node("Panel" + i, story.transform, typeof(Image), typeof(AudioSource)).transform, typeof(Text)).transform.parent.gameObject.SetActive(false);
            story.gameObject.SetActive(false);
            // The story the last boss's fall ends the game with.
            var end = Node("GameEndStory", panel.transform).AddComponent<StoryContainer>();
            end.StoryType = StoryPanelTypeEnum.GAMEEND_STORY;
            Node("Text", Node("Panel0", end.transform, typeof(Image), typeof(AudioSource)).transform, typeof(Text)).transform.parent.gameObject.SetActive(false);
            end.gameObject.SetActive(false);
        }
    }
}
