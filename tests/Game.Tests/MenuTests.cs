/*
 * Drives the menus through scripted runs and checks the states they pass through, the prefs they
 * write and the dialogs they leave. Each test runs inside Isolated.Run and starts the game with
 * StartTests.Run. It hands Run a script of newline-separated steps, each a time in seconds, a verb
 * such as click, press, type or key, and a target, plus the seconds to run and, for tests that
 * need it, a data folder. ToMainMenu prefixes the steps that reach the main menu. Asserts read the
 * run's recorded States or the singletons the run left. Some tests then advance the engine with
 * EngineHost.RunSeconds, which also plays script steps timed after the run's end.
 */
using System.IO;
using System.Linq;
using CydaNix.UI.Dialogue;
using Evdarel;
using CydaNix.Util;
using Evdarel.AbstractPlayerPrefs;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Evdarel.GameModel.State;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheMenuScreensOpenAndCancelGoesBackToTheMainMenu() => Isolated.Run(() =>
        {
            // The half-second steps open a workshop screen right after the workshop itself, so
            // each of SHOP, ENCYCLOPEDIA and CUSTOMISATION is closed back to WORKSHOP. Step 17
            // closes the encyclopedia with the raw Escape key rather than the UICancel action. The
            // last UICancel at 19 leaves the workshop for the main menu.
            GameRun run = StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowCredits\n6 press UICancel\n7 click ButtonShowUpdates\n8 click ButtonBack\n"
                + "9 click ShowStack\n10 press UICancel\n11 click ButtonSignUp\n12 press UICancel\n13 click ButtonShowCinematicsOverview\n14 press UICancel\n"
                + "15 click ButtonStartLevel\n15.5 click ButtonStartShop\n16 press UICancel\n16.5 click ButtonStartEncyclopedia\n17 key Escape\n17.5 click ButtonStartHangar\n18 press UICancel\n19 press UICancel", 20f);
            // The first three states come from the ToMainMenu prefix. After them, each opened
            // screen is followed by the state its cancel or back returns to: 5 main-menu screens
            // give 10 states, and the workshop round gives 8, for 21 in all.
            Assert.Equal(new[] { State.SPLASH_SCREEN, State.START, State.MAIN_MENU, State.CREDITS_SCREEN, State.MAIN_MENU, State.UPDATES_SCREEN, State.MAIN_MENU,
                State.UPDATES_STACK, State.MAIN_MENU, State.SIGNUP_SCREEN, State.MAIN_MENU, State.CINEMATICS_SCREEN, State.MAIN_MENU,
                State.WORKSHOP, State.SHOP, State.WORKSHOP, State.ENCYCLOPEDIA, State.WORKSHOP, State.CUSTOMISATION, State.WORKSHOP, State.MAIN_MENU }, run.States);
        });

        [Fact]
        public void TheCreditsScrollToTheirEndAndReturnToTheMainMenu() => Isolated.Run(() =>
        {
            // No step closes the credits. The 14 seconds are enough for them to scroll to the end,
            // which returns to the main menu by itself.
            GameRun run = StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowCredits", 14f);
            // Index 3 is the first state after SPLASH_SCREEN, START and MAIN_MENU. GetRange throws
            // if the run recorded fewer than five states.
            Assert.Equal(new[] { State.CREDITS_SCREEN, State.MAIN_MENU }, run.States.GetRange(3, 2));
        });

        [Fact]
        public void AClosedModalLeavesNoButtonThatSubmitPresses() => Isolated.Run(() =>
        {
            // Quit opens a modal that UICancel closes. The later UISubmit on the options screen
            // must not press a button of that closed modal, so the state has to stay OPTIONS.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonQuit\n6 press UICancel\n7 click ButtonShowOptions\n8 press UISubmit", 9f);
            Assert.Equal("Notice", Announcer.Instance.title.GetComponent<Text>().text);
            // The title still reads Notice from the closed modal. What matters is that button1,
            // which a submit would press, is no longer active in the hierarchy.
            Assert.False(Announcer.Instance.button1.gameObject.activeInHierarchy);
            Assert.Equal(State.OPTIONS, GameView.Instance.CurrentState);
        });

        [Fact]
        public void QuittingWritesThePlayerPrefsThatTheNextStartReads()
        {
            // The folder is removed first so that the first run starts with no saved prefs. A
            // leftover folder could already hold the story flag that the second run checks.
            string data = Path.Combine(Path.GetTempPath(), "game-tests-quit");
            if (Directory.Exists(data)) Directory.Delete(data, true);
            // The two isolated runs share only the folder on disk, so the flag can reach the
            // second run only through what the first one saved.
            Isolated.Run(() =>
            {
                // The steps start a new game, submit three times through the story, go back, then
                // quit. button2 confirms the quit modal, as QuitAsksFirstAndCancelClosesTheModal
                // shows.
                StartTests.Run(StartTests.ToMainMenu + "5 click ButtonStartNewGame\n8 press UISubmit\n9 press UISubmit\n10 press UISubmit\n"
                    + "12 click ButtonBack\n13 click ButtonQuit\n14 click button2", 30f, Path.Combine(Path.GetTempPath(), "game-tests-quit"));
                // The run was given 30 seconds. An unscaled time under 15 shows that the game
                // stopped at the quit, at 14, instead of playing on.
                Assert.True(Time.unscaledTime < 15f);
            });
            Isolated.Run(() =>
            {
                // An empty script and one second only start the game, which is enough for the
                // saved prefs to be read.
                StartTests.Run("", 1f, Path.Combine(Path.GetTempPath(), "game-tests-quit"));
                // The first run set this flag to 1. The default 0 would mean nothing was saved or
                // read.
                Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TITLE_STORY.ToString(), 0));
            });
        }

        [Fact]
        public void GameplayTogglesAndTheButtonGravityWriteTheirPrefs() => Isolated.Run(() =>
        {
            // ShowFPSToggle/hideon is clicked twice, which must still leave it on. DecreaseFPS
            // takes one step of 5 from 60, giving the 55 checked below.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n6 click damageoff\n6.2 click CameraShakeToggle/hideoff\n6.3 click ShowFPSToggle/hideon\n6.4 click ShowFPSToggle/hideon\n6.5 type ButtonGravity 0.9\n6.6 click Gameplay/DecreaseFPS", 7f);
            // Each default is the opposite of the expected value, so a key that was never written
            // fails the assert.
            Assert.Equal(("off", "off", "on"), (SingletonPlayerPrefs.Instance.GetString("damageinfo", "on"), SingletonPlayerPrefs.Instance.GetString("camerashake", "on"), SingletonPlayerPrefs.Instance.GetString("showfps", "off")));
            // Each pair keeps one toggle on, the one clicked last.
            var gameplay = Object.FindObjectOfType<OptionsGameplayScreen>();
            // The flattened list reads child 0 then child 1 of DamageInfoToggles, then child 0
            // then child 1 of ShowFPSToggle.
            Assert.Equal(new[] { false, true, true, false }, new[] { gameplay.DamageInfoToggles, gameplay.ShowFPSToggle }.SelectMany(pair => new[] { pair.GetChild(0), pair.GetChild(1) }).Select(t => t.GetComponent<Toggle>().isOn));
            Assert.Equal(55, SingletonPlayerPrefs.Instance.GetInt("fpslimit", 0));
            // The 3 is the number of decimal places compared.
            Assert.Equal(0.9f, SingletonPlayerPrefs.Instance.GetFloat("buttongravity", 0f), 3);
            // The saved 0.9 is also applied to Rewired's digital axis gravity for player 0's first
            // input behavior, where it reads back as 9000.
            Assert.Equal(9000f, Rewired.ReInput.mapping.GetInputBehavior(0, 0).digitalAxisGravity, 1);
        });
    

        [Fact]
        public void ANewResolutionIsRevertedUnlessKeptAndTheDisplaySettingsAreSaved() => Isolated.Run(() =>
        {
            // The run stops at 8 seconds. The steps at 19 to 20.5 therefore play during the second
            // RunSeconds below. The first apply at 7.5 opens a keep-or-revert question that is
            // left unanswered. The second apply at 19.5 is kept with button2 at 20.5.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n6 click Button_RED\n6.5 type uiQualitySlider 2\n7 type uiResolutionSlider 1\n7.5 click uiResolutionApplyButton\n"
                + "19 type uiResolutionSlider 1\n19.5 click uiResolutionApplyButton\n20.5 click button2", 8f);
            Assert.Equal("RED", SingletonPlayerPrefs.Instance.GetString("hudcolor", ""));
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            // Slider index 1 is applied at once, while the question is still open.
            Assert.Equal(1600, Screen.width);
            Assert.EndsWith("(1600x900)?", Announcer.Instance.question.GetComponent<Text>().text);
            // Ten seconds without an answer, to 18, revert to 1280 and close the modal.
            EngineHost.RunSeconds(10f);
            Assert.Equal(1280, Screen.width);
            Assert.False(Announcer.Instance.ModalVisible);

            // These three seconds, from 18 to 21, cover the steps at 19, 19.5 and 20.5, so the
            // resolution is applied again and kept.
            EngineHost.RunSeconds(3f);
            Assert.Equal(1600, Screen.width);
            // The display settings are stored serialized under one key and are read back here as a
            // DisplayOptionsSaveSet.
            var saved = (Evdarel.Display.DisplayOptionsSaveSet)PlayerPrefsSerializer.Load("PPKEY_DisplayOptionsSaveSet");
            Assert.Equal((2, 1600, 900), (saved.qualityLevel, saved.screenResolutionWidth, saved.screenResolutionHeight));
        });
    

        [Fact]
        public void CodesRedeemSkinsAndTheMasterCodesCheatsSwitchToTheExhibitionMode() => Isolated.Run(() =>
        {
            // gdcskin and wrongcode are checked before DevMasterCode. The DPad presses from 9 to
            // 9.6 happen on the main menu before the workshop, hangar and level are entered.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n6 type CheatInput gdcskin\n6.2 click CheckCheat\n6.5 type CheatInput wrongcode\n6.7 click CheckCheat\n"
                + "7 type CheatInput DevMasterCode\n7.2 click CheckCheat\n7.5 click MONEY\n8 click OptionsScreen/ButtonBack\n"
                + "9 press DPadUp\n9.2 press DPadUp\n9.4 press DPadDown\n9.6 press DPadDown\n10 click ButtonStartLevel\n11 click ButtonStartHangar\n12 click ButtonStartLevel", 16f);
            Assert.Equal(1, GameView.Instance.Inventory.GetItemByID(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC_ITEMID).NumOwned);
            // The other special skin stays unowned, so only the matching code redeems an item.
            Assert.Equal(0, GameView.Instance.Inventory.GetItemByID(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GAMESCOM_ITEMID).NumOwned);
            Assert.True(GameView.Instance.MasterCheat);
            // The MONEY click at 7.5 has raised the money to at least 50000.
            Assert.True(GameView.Instance.GameStatusManager.CurrentMoney >= 50000);
            Assert.Equal("ExhibitionMode", GameModeSettings.Current.name);
            // includeInactive is needed because the main menu is hidden during the level. In
            // exhibition mode its ShowStack button is switched off.
            Assert.False(Object.FindObjectOfType<MainMenuScreen>(true).transform.Find("ShowStack").gameObject.activeSelf);
            Assert.Equal(State.LEVEL, GameView.Instance.CurrentState);
            Assert.True(Object.FindObjectOfType<GameScreen>().TimeLimitGame.gameObject.activeSelf);
        });
    

        [Fact]
        public void TheMainMenuShowsItsVersionAndItsMusicPlaysInTheMenusOnly() => Isolated.Run(() =>
        {
            // The run ends at 5.5 seconds, while the main menu still shows. The workshop, hangar
            // and level steps at 6 to 8 follow in the RunSeconds below.
            StartTests.Run(StartTests.ToMainMenu + "6 click ButtonStartLevel\n7 click ButtonStartHangar\n8 click ButtonStartLevel", 5.5f);
            Assert.StartsWith("v", GameObject.Find("VersionNumber").GetComponent<Text>().text);
            // GameObject.Find returns null here, which Unity's implicit bool conversion turns into
            // false.
            Assert.False(GameObject.Find("ContinueHint"));
            Assert.True(Object.FindObjectOfType<AudioSettingsRestorer>().gameObject.activeSelf);
            // At 8.5 the level start at 8 has happened. The music object is now inactive, so it is
            // found only with includeInactive set to true.
            EngineHost.RunSeconds(3f);
            Assert.Equal(State.LEVEL_RISE, GameView.Instance.CurrentState);
            Assert.False(Object.FindObjectOfType<AudioSettingsRestorer>(true).gameObject.activeSelf);
        });

        [Fact]
        public void TheDiveScreenShowsTheDiveAndItsPauseOffersNoOptions() => Isolated.Run(() =>
        {
            // ReturnHome is held for 1.5 seconds from 11 to start the dive. The run returns at
            // 12.7, just before focus is taken away at 12.8.
            StartTests.Run(StartTests.ToLevel + "11 press ReturnHome 1.5\n12.8 focus off", 12.7f);
            Assert.Equal(State.DIVE, GameView.Instance.CurrentState);
            DiveScreen dive = Object.FindObjectOfType<DiveScreen>();
            Assert.True(dive.panel_dive.gameObject.activeSelf);
            Assert.False(dive.panel_crash.gameObject.activeSelf);
            // Half a second later, at 13.2, losing focus has paused the game during the dive.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(State.PAUSE, GameView.Instance.CurrentState);
            Assert.False(Object.FindObjectOfType<PauseScreen>().transform.Find("ButtonShowOptions").GetComponent<Button>().interactable);
        });
    

        [Fact]
        public void TheRebindListNamesItsActionsAndItsResetAsksFirst() => Isolated.Run(() =>
        {
            // OnResetButton opens the confirmation question that the last assert reads.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions\n6 click OnResetButton", 6.5f);
            // The query gathers the text of every LocalizerView under each mapping controller's
            // container, inactive ones included.
            string[] labels = Object.FindObjectsOfType<ControllerMappingController>().SelectMany(c => c.Container.GetComponentsInChildren<Evdarel.Localization.LocalizerView>(true)).Select(v => v.GetComponent<Text>().text).ToArray();
            Assert.NotEmpty(labels);
            // The label is passed as the message, so a failure names the offending text.
            Assert.All(labels, l => Assert.False(string.IsNullOrEmpty(l) || l == "LOC_MISSING", l));
            Assert.Contains("Shoot weapon", labels);
            Assert.Equal("Reset the bindings?", Announcer.Instance.question.GetComponent<Text>().text);
        });
    }
}
