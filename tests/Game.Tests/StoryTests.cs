using ALSATO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoryTests : PlayerTest
    {
        const string Gui = "Interrogation/GUI/";

        public StoryTests()
        {
            Player.LoadScene(1);
            Player.Frame();
        }

        static TextMeshProUGUI Subtitle => Player.Find(Gui + "Subtitles/Text").GetComponent<TextMeshProUGUI>();

        static Level StartInterrogation()
        {
            var level = Resources.Load<Level>("Levels/Interrogation1");
            LevelsManifest.StartLevel(level);
            Player.Wait(0.5f);
            return level;
        }

        // A first tap completes the line being typed, a second one goes to the next line.
        static void NextLine()
        {
            Player.Click(Gui + "TapArea");
            Player.Click(Gui + "TapArea");
            Player.Wait(0.2f);
        }

        [Fact]
        public void InterrogationWalksItsLinesTakesTheChosenBranchShowsTheClueAndVignetteThenSavesAndReturnsToTheMap()
        {
            Level level = StartInterrogation();
            Assert.Equal("Interrogation1", SceneManager.GetActiveScene().name);
            Assert.Equal("Where were you on the night of the robbery?", Subtitle.text);
            Assert.InRange(Subtitle.maxVisibleCharacters, 2, 20);
            Assert.NotNull(Player.Find("Interrogation/stagingRoot/Staging/Front/Detective"));

            Player.Click(Gui + "TapArea");
            Player.Wait(0.1f);
            Assert.Equal(Subtitle.text.Length, Subtitle.maxVisibleCharacters);
            Player.Click(Gui + "TapArea");
            Assert.StartsWith("Why should I tell you anything?", Subtitle.text);
            Assert.NotNull(Player.Find("Interrogation/stagingRoot/Staging/Front/Suspect"));
            Assert.Equal("Reassure him", Player.Find(Gui + "Choices/Choice0/Label").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Press him", Player.Find(Gui + "Choices/Choice1/Label").GetComponent<TextMeshProUGUI>().text);

            Player.Wait(4f);
            Player.Click(Gui + "Choices/Choice0");
            Player.Wait(3f);
            Assert.Equal("All right... I found this in the garden.", Subtitle.text);
            Assert.Equal("A pearl necklace", Player.Find("MainCanvas/CluePopup(Clone)/Name").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(0f, Player.Find(Gui + "Subtitles").GetComponent<CanvasGroup>().alpha);
            Player.Click(Gui + "TapArea");
            Assert.Equal("All right... I found this in the garden.", Subtitle.text);

            Player.Tap(new Vector2(960, 540));
            Player.Wait(0.5f);
            Assert.Null(Player.Find("MainCanvas/CluePopup(Clone)"));
            Assert.Equal(1f, Player.Find(Gui + "Subtitles").GetComponent<CanvasGroup>().alpha);
            NextLine();
            Assert.Equal("(Something doesn't add up...)", Subtitle.text);
            Player.Wait(1f);
            Assert.Equal(1f, Player.Find(Gui + "Vignette(Clone)/Image").GetComponent<Image>().color.a);

            NextLine();
            Assert.Equal("I've told you everything I know.", Subtitle.text);
            Assert.InRange(Player.Find(Gui + "Vignette(Clone)/Image").GetComponent<Image>().color.a, 0.01f, 0.99f);
            Player.Wait(1f);
            Assert.Null(Player.Find(Gui + "Vignette(Clone)"));
            Assert.False(ScoreSystem.HasLevelResult(level));

            NextLine();
            Assert.True(ScoreSystem.GetLevelResult(level).finished);
            Player.Wait(1f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find("Interrogation"));
        }

        [Fact]
        public void AChoicePressedWhileItsLineIsTypedStillTakesItsBranch()
        {
            StartInterrogation();
            NextLine();
            Assert.True(Subtitle.maxVisibleCharacters < Subtitle.text.Length);
            Player.Click(Gui + "Choices/Choice1");
            Player.Wait(3f);
            Assert.Equal("(Something doesn't add up...)", Subtitle.text);
            Assert.Null(Player.Find("MainCanvas/CluePopup(Clone)"));
        }
    }
}
