/*
 * Plays the startup flow from the first scene and checks the splash and consent screens. It also
 * checks the stored consent flag, the launch scene on the first and later runs, and the fallback
 * when the configuration file is absent.
 */
using ALSATO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests : PlayerTest
    {
        /// <summary>
        /// Loads the first scene and waits long enough for the splash to have passed.
        /// </summary>
        void Start()
        {
            Player.LoadScene(0);
            Player.Wait(3f);
        }

        [Fact]
        public void FirstRunAsksConsentThenLaunchesMainFrame_SecondRunGoesStraightThere()
        {
            Start();
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            Assert.NotNull(Player.Find("SplashCanvas/Consent/Accept"));
            Assert.Equal(new[] { SystemLanguage.English, SystemLanguage.French }, Config.Instance.supportedLanguages);
            Assert.Equal(SystemLanguage.English, ELRENOR.Localization.Instance.CurrentLanguage);
            Assert.Equal("Cancel", ELRENOR.Localization.Localize("GUI_Global_Cancel"));

            Player.Click("SplashCanvas/Consent/Privacy");
            Assert.Contains("OpenURL: https://example.com/privacy", Player.Logs);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);

            Player.Click("SplashCanvas/Consent/Accept");
            // Accepting stores the flag and moves on at once, and after a restart the stored flag
            // sends the launch to MainMenu.
            Assert.Equal(1, PlayerPrefs.GetInt("GDPRAccepted"));
            Assert.Equal("MainFrame", SceneManager.GetActiveScene().name);
            Assert.NotNull(Player.Find("MainCanvas"));

            Restart();
            Start();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AMissingConfigSkipsTheSplashes()
        {
            string config = System.IO.Path.Combine(Application.streamingAssetsPath, "config.json");
            System.IO.File.Move(config, config + ".moved");
            // The file is moved back in the finally block so that a failing load cannot leave
            // later tests without it. The log line must match exactly as spelled.
            try
            {
                Player.LoadScene(0);
                Player.Wait(1f);
            }
            finally
            {
                System.IO.File.Move(config + ".moved", config);
            }
            Assert.Contains("Error: SplashScreen SKIPED", Player.Logs);
        }

        [Fact]
        public void SplashStaysForItsDurationUnlessTapped()
        {
            Player.LoadScene(0);
            Player.Wait(1f);
            Assert.NotNull(Player.Find("SplashCanvas/Splash"));
            // A tap at the screen centre ends the splash early and brings up the consent panel
            // within 0.2 s.
            Player.Tap(new Vector2(960, 540));
            Player.Wait(0.2f);
            Assert.Null(Player.Find("SplashCanvas/Splash"));
            Assert.NotNull(Player.Find("SplashCanvas/Consent"));
        }
    }
}
