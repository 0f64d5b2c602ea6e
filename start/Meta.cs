/*
 * Builds the meta-game screens of the Menus scene. Each screen node is made with the local helpers
 * and gets its controller component; its fields and child nodes are set before Wire is called and
 * before it is switched off. The stories, Amelia's reactions and the encyclopedia button hang on
 * objects already in the scene, which FindObjectOfType finds even when inactive. If one of them is
 * missing, the lookup gives null and the next access throws, stopping the rest of the build.
 */
using Evdarel;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The meta-game's scene parts (Menus scene): the micro-mission display and the layer launch info,
    // the cinematics overview with a button per story, the tutorial's and the cherry-blossom stories,
    // Amelia's reactions and the encyclopedia.
    public static partial class Scenes
    {
        static partial void BuildMetaGame()
        {
            Wire(Node("MissionDisplay", Screen("MicroMissionCanvas", GameModel.State.MICROMISSIONS_SCREEN).transform).AddComponent<MissionDisplayController>());

            var launch = Sub<UISubCanvas>(Screen("SkylayerLaunchCanvas", GameModel.State.LEVEL_RISE)).gameObject.AddComponent<SkylayerLaunchScreen>();
            launch.dynTextSkylayerNumber = Localized("dynTextSkylayerNumber", launch.transform);
            launch.dynTextSkylayerName = Localized("dynTextSkylayerName", launch.transform);
            // InfoText is a Text node nested under a MicroMissions child, so the launch screen's
            // info line sits one level below its root.
            launch.InfoText = Node("InfoText", Node("MicroMissions", launch.transform).transform, typeof(Text)).GetComponent<Text>();
            Wire(launch).gameObject.SetActive(false);

            var cinematics = Node("CinematicsOverviewScreen", Content(BackTo(Screen("CinematicsCanvas", GameModel.State.CINEMATICS_SCREEN), GameModel.State.MAIN_MENU))).AddComponent<CinematicsOverviewScreen>();
            Buttons(cinematics, "ButtonBack", "ShowEndCredits");
            // There is one button per PPKEY_STORY_SCREENS value, named after it, and its
            // CheckStoryAvailability gets the same key.
            foreach (PlayerSettings.PPKEY_STORY_SCREENS key in System.Enum.GetValues(typeof(PlayerSettings.PPKEY_STORY_SCREENS)))
            {
                var button = Node(key.ToString(), cinematics.transform, typeof(Image), typeof(Button));
                Node("Text", button.transform, typeof(Text));
                button.AddComponent<CheckStoryAvailability>().PlayerPrefKey = key;
                // The story number is one more than the key's value, so the value 0 opens story 1.
                // Copying it into a loop local gives each listener its own number.
                int story = (int)key + 1;
                button.GetComponent<Button>().onClick.AddListener(() => cinematics.ShowStory(story));
            }

            var panel = Object.FindObjectOfType<StoryScreenPanel>(true);
            // The tutorial's story and the cherry-blossom story that the first normal launch shows.
            foreach (var story in new[] { StoryPanelTypeEnum.TUTORIAL_STORY, StoryPanelTypeEnum.CHERRYBLOSSOM_STORY })
            {
                var container = Node(story.ToString(), panel.transform).AddComponent<StoryContainer>();
                container.StoryType = story;
                // Builds container, then Panel0 (Image and AudioSource), then Text. The Text's
                // parent is Panel0, which starts inactive, and the container is switched off after
                // it.
                Node("Text", Node("Panel0", container.transform, typeof(Image), typeof(AudioSource)).transform, typeof(Text)).transform.parent.gameObject.SetActive(false);
                container.gameObject.SetActive(false);
            }

            // Amelia in the workshop reacts to the last run: a crash, or money brought home.
            GameObject amelia = Object.FindObjectOfType<LaunchAnimationManager>(true).Amelia;
            // Both reactions below share this one Animator.
            var animator = amelia.AddComponent<Animator>();
            foreach (var (condition, state, weight) in new[] { (AmeliaReactionController.ConditionEnum.CRASH_DEATH, "Sad", 1f), (AmeliaReactionController.ConditionEnum.MONEY, "Happy", 2f) })
            {
                var reaction = amelia.AddComponent<AmeliaReactionController>();
                reaction.MyAnimator = animator;
                reaction.Condition = condition;
                // Only the crash reaction sets OnCrash and OnDeath. The money reaction, weighted 2
                // against the crash's 1, leaves both false.
                reaction.OnCrash = reaction.OnDeath = condition == AmeliaReactionController.ConditionEnum.CRASH_DEATH;
                reaction.TargetStateString = state;
                reaction.Weight = weight;
            }

            // The achievement framework's usage example (its achievement EXAMPLE_01 is in the table) and its tester.
            var achievements = new GameObject("AchievementExample");
            achievements.AddComponent<Evdarel.Achievements.Example.AchievementUsageExample>();
            achievements.AddComponent<Evdarel.Achievements.Framework.Manager.Testing.AchievementTester>();

            var ency = Sub<UISubCanvas>(BackTo(Screen("EncyclopediaCanvas", GameModel.State.ENCYCLOPEDIA), GameModel.State.WORKSHOP)).gameObject.AddComponent<EncyclopediaScreen>();
            // The entry prefab is a parentless Image node passed through Asset and kept as its
            // Transform.
            ency.prefabEncyEntry = Asset(Node("EncyEntry", null, typeof(Image))).transform;
            Wire(ency);
            Buttons(ency, "ButtonBack");
            ency.gameObject.SetActive(false);
            // The existing WorkshopScreen, found even while inactive, is passed to Buttons with
            // its encyclopedia start button.
            Buttons(Object.FindObjectOfType<WorkshopScreen>(true), "ButtonStartEncyclopedia");
        }
    }
}
