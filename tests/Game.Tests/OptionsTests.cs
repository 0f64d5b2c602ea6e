using System.IO;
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
        const string ToOptions = "3 key Space\n4 press UISubmit\n5 click ButtonShowOptions\n";
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-options");

        [Fact]
        public void NextLanguageSwitchesTheLocalizedTexts() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions + "6 click NextLanguage\n7 click ButtonBack", 8f);
            Assert.Equal(SystemLanguage.German, GameView.Instance.LanguageManager.CurrentLanguage);
            Assert.Equal("Abbrechen", GameObject.Find("OptionsTitle").GetComponent<Text>().text);
        });

        [Fact]
        public void ChangedOptionsAreReadBackAtTheNextStart()
        {
            if (Directory.Exists(Prefs)) Directory.Delete(Prefs, true);
            Isolated.Run(() => StartTests.Run(ToOptions + "6 click fullscreenoff\n6.5 click IncreaseFPS\n7 click NextLanguage\n7.5 type uiSliderMasterVolume 0.5\n8 click ButtonBack", 9f, Prefs));
            Isolated.Run(() =>
            {
                StartTests.Run("", 3f, Prefs);
                IPlayerPrefs prefs = SingletonPlayerPrefs.Instance;
                Assert.Equal(0, prefs.GetInt("fullscreen", 1));
                Assert.Equal(65, prefs.GetInt("fpslimit", 60));
                Assert.Equal(SystemLanguage.German, GameView.Instance.LanguageManager.CurrentLanguage);
                Assert.False(Screen.fullScreen);
                Assert.Equal(0.5f, Object.FindObjectOfType<Evdarel.Options.AudioOptions>().uiSliderMasterVolume.value, 2);
            });
        }
    }
}
