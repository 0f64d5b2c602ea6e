/*
 * Drives the game by timed scripts to check the options, sign-up and quit screens, then reads back
 * the engine settings, player prefs and files they change. Each test works inside Isolated.Run and
 * gives StartTests.Run script lines of a time, an action and its target, plus the seconds to run.
 * ToOptions extends the main-menu script with a click that opens the options, so later steps use
 * times after 5. One test runs two starts on a shared prefs folder, so the second start sees what
 * the first one saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using CydaNix.Util;
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests
    {
        const string ToOptions = StartTests.ToMainMenu + "5 click ButtonShowOptions\n";
        /// <summary>
        /// A fixed folder under the system temp path, passed as the prefs location to both starts
        /// of the read-back test.
        /// </summary>
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-options");

        [Fact]
        public void NextLanguageSwitchesTheLocalizedTexts() => Isolated.Run(() =>
        {
            // One NextLanguage click is expected to land on German, and the title is read only
            // after ButtonBack has left the options screen.
            StartTests.Run(ToOptions + "6 click NextLanguage\n7 click ButtonBack", 8f);
            Assert.Equal(SystemLanguage.German, GameView.Instance.LanguageManager.CurrentLanguage);
            Assert.Equal("Abbrechen", GameObject.Find("OptionsTitle").GetComponent<Text>().text);
        });

        // The 5.1 toggle sets the speaker mode and keeps the choice; prologic has no handler of its own.
        [Fact]
        public void TheSoundEnvironmentToggleSetsTheSpeakerMode() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions + "6 click soundenv_1\n7 click soundenv_3", 8f);
            Assert.Equal(AudioSpeakerMode.Mode5point1, AudioSettings.GetConfiguration().speakerMode);
            Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt("soundenvironment", 0));
        });

        // A speaker mode toggle changes the speaker mode only: the sample rate stays at 48 kHz.
        [Fact]
        public void TheSoundEnvironmentToggleKeepsTheSampleRate() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions + "6 click soundenv_2", 7f);
            Assert.Equal(AudioSpeakerMode.Mode7point1, AudioSettings.GetConfiguration().speakerMode);
            Assert.Equal(48000, AudioSettings.GetConfiguration().sampleRate);
        });

        [Fact]
        public void ChangedOptionsAreReadBackAtTheNextStart()
        {
            // Deleting the folder first makes the first start begin from defaults, so the values
            // checked in the second start can only come from the first start's saves.
            if (Directory.Exists(Prefs)) Directory.Delete(Prefs, true);
            Isolated.Run(() => StartTests.Run(ToOptions + "6 click fullscreenoff\n6.2 click relative\n6.5 click IncreaseFPS\n7 click NextLanguage\n7.5 type uiSliderMasterVolume 0.5\n8 click ButtonBack", 9f, Prefs));
            Isolated.Run(() =>
            {
                // An empty script only starts the game again on the same folder; each default
                // passed to GetInt and GetString differs from the expected value, so a missing key
                // fails the test.
                StartTests.Run("", 3f, Prefs);
                IPlayerPrefs prefs = SingletonPlayerPrefs.Instance;
                Assert.Equal(0, prefs.GetInt("fullscreen", 1));
                Assert.Equal(65, prefs.GetInt("fpslimit", 60));
                Assert.Equal("relative", prefs.GetString("steering", "absolute"));
                Assert.Equal(SystemLanguage.German, GameView.Instance.LanguageManager.CurrentLanguage);
                Assert.False(Screen.fullScreen);
                // The slider value is compared to two decimal places.
                Assert.Equal(0.5f, Object.FindObjectOfType<Evdarel.Options.AudioOptions>().uiSliderMasterVolume.value, 2);
            });
        }
    

        // The option sets stored in the player prefs load back as themselves; a stored value of any other type is not built.
        [Fact]
        public void TheStoredOptionSetsLoadOnlyAsTheirOwnTypes() => Isolated.Run(() =>
        {
            StartTests.Run("", 1f);
            Assert.IsType<Evdarel.Display.DisplayOptionsSaveSet>(PlayerPrefsSerializer.Load("PPKEY_DisplayOptionsSaveSet"));
            Assert.IsType<Evdarel.Audio.AudioOptionSaveSet>(PlayerPrefsSerializer.Load("PPKEY_AudioOptionsSaveSet"));
            // Overwriting the display key with a list of strings makes Load throw
            // SerializationException instead of returning that list.
            PlayerPrefsSerializer.Save("PPKEY_DisplayOptionsSaveSet", new List<string> { "1280", "960" });
            Assert.Throws<SerializationException>(() => PlayerPrefsSerializer.Load("PPKEY_DisplayOptionsSaveSet"));
        });

        [Fact]
        public void FrameLimitStopsAtItsBounds() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions, 6f);
            var display = Object.FindObjectOfType<OptionsDisplayScreen>();
            // Twenty increases are more than enough to reach the 120 cap, and the prefs check
            // shows the capped value is saved; the thirty decreases then drive it down to the
            // floor of 15.
            for (int i = 0; i < 20; i++) display.IncreaseFPS();
            Assert.Equal("120", display.FPSInput.text);
            Assert.Equal(120, SingletonPlayerPrefs.Instance.GetInt("fpslimit", 0));
            for (int i = 0; i < 30; i++) display.DecreaseFPS();
            Assert.Equal("15", display.FPSInput.text);
        });

        // The vsync toggle syncs to every vertical blank, not every second one.
        [Fact]
        public void TheVSyncToggleWaitsForEveryVerticalBlank() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions + "6 click vsyncToggleOn", 7f);
            Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt("vsync", 0));
            Assert.Equal(1, QualitySettings.vSyncCount);
        });

        [Fact]
        public void SignUpAppendsThePersonAndRefusesAnEmptyField() => Isolated.Run(() =>
        {
            // LastName is left empty, so SavePerson keeps the sign-up screen open and the
            // announcer names the missing field.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonSignUp\n6 type FirstName Ada\n6 type EMail ada@example.org\n7 click SavePerson", 7.5f);
            Assert.Equal(GameModel.State.SIGNUP_SCREEN, GameView.Instance.CurrentState);
            Assert.Equal("The field LastName is required.", CydaNix.UI.Dialogue.Announcer.Instance.question.GetComponent<Text>().text);
            // Filling the field directly and calling SavePerson skips the script. The saved line
            // ends in an empty column because no gender was clicked.
            Object.FindObjectOfType<SignUpScreen>().LastName.text = "Lovelace";
            Object.FindObjectOfType<SignUpScreen>().SavePerson();
            Assert.Equal(GameModel.State.MAIN_MENU, GameView.Instance.CurrentState);
            string file = Path.Combine(Application.persistentDataPath, "GDC17_People.txt");
            // The whole file is compared, so it must hold exactly this one comma-separated line of
            // first name, last name, email and gender.
            Assert.Equal(new[] { "Ada,Lovelace,ada@example.org," }, File.ReadAllLines(file));
        });

        [Fact]
        public void TheSignUpOpenedAgainAfterASignUpShowsAnEmptyForm() => Isolated.Run(() =>
        {
            // Clicking female fills the last column, and ButtonSignUp at 8.5 reopens the form
            // after the save, so its fields can be checked for emptiness.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonSignUp\n6 type FirstName Ada\n6 type LastName Lovelace\n6 type EMail ada@example.org\n6.5 click female\n7 click SavePerson\n8.5 click ButtonSignUp", 9f);
            Assert.Equal(GameModel.State.SIGNUP_SCREEN, GameView.Instance.CurrentState);
            string file = Path.Combine(Application.persistentDataPath, "GDC17_People.txt");
            Assert.Equal(new[] { "Ada,Lovelace,ada@example.org,female" }, File.ReadAllLines(file));
            SignUpScreen signUp = Object.FindObjectOfType<SignUpScreen>();
            Assert.Equal(new[] { "", "", "" }, new[] { signUp.FirstName.text, signUp.LastName.text, signUp.EMail.text });
        });

        [Fact]
        public void QuitAsksFirstAndCancelClosesTheModal() => Isolated.Run(() =>
        {
            // UICancel at 6 closes the quit modal without quitting.
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonQuit\n6 press UICancel", 7f);
            Assert.False(CydaNix.UI.Dialogue.Announcer.Instance.ModalVisible);
            Assert.False(Application.isQuitting);
            var menu = Object.FindObjectOfType<MainMenuScreen>();
            // After a second, ButtonQuit is called directly. button2 on the modal then confirms
            // the quit.
            EngineHost.RunSeconds(1f);
            menu.ButtonQuit();
            Assert.True(CydaNix.UI.Dialogue.Announcer.Instance.ModalVisible);
            CydaNix.UI.Dialogue.Announcer.Instance.button2.onClick.Invoke();
            Assert.True(Application.isQuitting);
        });
    }
}
