/*
 * Plays the story features end to end. An interrogation runs through typed subtitle lines,
 * branching choices, a clue popup and a vignette, then saves its result and returns to the world
 * map. Other tests cover the world map popups that start levels, a cinematic that pauses its
 * director at choices and picture popups, the subtitle manager's chained close actions, and the
 * board where clues are dragged onto each other. Each test starts from scene 1 and reaches its
 * content through the world map or the level manifest before driving taps, clicks and waits.
 */
using System.Linq;
using ALSATO;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoryTests : PlayerTest
    {
        const string Gui = "Interrogation/GUI/";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test begins from scene 1 after one
        /// frame.
        /// </summary>
        public StoryTests()
        {
            Player.LoadScene(1);
            Player.Frame();
        }

        /// <summary>
        /// Looked up on each read, so it finds the subtitle text currently in the scene.
        /// </summary>
        static TextMeshProUGUI Subtitle => Player.Find(Gui + "Subtitles/Text").GetComponent<TextMeshProUGUI>();

        static Level StartInterrogation()
        {
            var level = Resources.Load<Level>("Levels/Interrogation1");
            LevelsManifest.StartLevel(level);
            // The half-second wait lets the interrogation scene load and its first line start
            // typing.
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
            // The line is part typed: between 2 and 20 characters are visible right after the
            // start.
            Assert.InRange(Subtitle.maxVisibleCharacters, 2, 20);
            Assert.NotNull(Player.Find("Interrogation/stagingRoot/Staging/Front/Detective"));
            Assert.Equal("Location", MusicManager.Instance.Current.name);

            // Here the two taps are split apart to check that the first one shows every character.
            Player.Click(Gui + "TapArea");
            Player.Wait(0.1f);
            Assert.Equal(Subtitle.text.Length, Subtitle.maxVisibleCharacters);
            Player.Click(Gui + "TapArea");
            Assert.StartsWith("Why should I tell you anything?", Subtitle.text);
            Assert.NotNull(Player.Find("Interrogation/stagingRoot/Staging/Front/Suspect"));
            Assert.Equal("Reassure him", Player.Find(Gui + "Choices/Choice0/Label").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Press him", Player.Find(Gui + "Choices/Choice1/Label").GetComponent<TextMeshProUGUI>().text);

            // While choices are offered, neither waiting nor a tap on the line moves the story on;
            // only picking a choice does.
            Player.Wait(4f);
            Player.Click(Gui + "TapArea");
            Assert.StartsWith("Why should I tell you anything?", Subtitle.text);
            // Choosing 'Reassure him' leads to the clue line and its popup, and the subtitles are
            // hidden at alpha 0 while the popup is open.
            Player.Click(Gui + "Choices/Choice0");
            Player.Wait(3f);
            Assert.Equal("All right... I found this in the garden.", Subtitle.text);
            Assert.Equal("A pearl necklace", Player.Find("MainCanvas/CluePopup(Clone)/Name").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(0f, Player.Find(Gui + "Subtitles").GetComponent<CanvasGroup>().alpha);

            // Counts clicks that reach the line's tap area, to show that the tap closing the popup
            // is not passed through to the line.
            int walks = 0;
            Player.Find(Gui + "TapArea").GetComponent<Button>().onClick.AddListener(() => walks++);
            Player.Tap(new Vector2(960, 540)); // on the clue popup, over the line's tap area
            Player.Wait(0.5f);
            Assert.Null(Player.Find("MainCanvas/CluePopup(Clone)"));
            Assert.Equal(0, walks);
            Assert.Equal(1f, Player.Find(Gui + "Subtitles").GetComponent<CanvasGroup>().alpha);
            NextLine();
            Assert.Equal("(Something doesn't add up...)", Subtitle.text);
            // The vignette shown with this line fades fully in within a second, and the next line
            // fades it out and removes it.
            Player.Wait(1f);
            Assert.Equal(1f, Player.Find(Gui + "Vignette(Clone)/Image").GetComponent<Image>().color.a);

            NextLine();
            Assert.Equal("I've told you everything I know.", Subtitle.text);
            Assert.InRange(Player.Find(Gui + "Vignette(Clone)/Image").GetComponent<Image>().color.a, 0.01f, 0.99f);
            Player.Wait(1f);
            Assert.Null(Player.Find(Gui + "Vignette(Clone)"));
            // No result is saved until the final line is passed. That tap marks the level
            // finished, clears the music and returns to the world map a second later.
            Assert.False(ScoreSystem.HasLevelResult(level));

            NextLine();
            Assert.True(ScoreSystem.GetLevelResult(level).finished);
            Assert.Null(MusicManager.Instance.Current);
            Player.Wait(1f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find("Interrogation"));
        }

        [Fact]
        public void WorldMapInterrogationPopupShowsTheLevelAndItsPlayButtonStartsTheInterrogation()
        {
            LevelsManifest.LoadWorldMap();
            Player.Frame();
            // The level's map button opens its popup, and the popup's Play button starts the level
            // and closes the popup.
            Player.Click("WorldMapCanvas/Pages/Page1/Buttons/Interrogation1");
            Player.Wait(0.5f);
            Assert.Equal("The police station", Player.Find("MainCanvas/Level Interrogation1 popup/Title").GetComponent<TextMeshProUGUI>().text);

            Player.Click("MainCanvas/Level Interrogation1 popup/Play");
            Player.Wait(0.5f);
            Assert.Equal("Interrogation1", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find("MainCanvas/Level Interrogation1 popup"));
            Assert.Equal("Where were you on the night of the robbery?", Subtitle.text);
        }

        [Fact]
        public void ALineWithoutCharacterAnimationsIsStillTypedAndGoesOn()
        {
            // Empties the character animations of the node named Question in the loaded asset, so
            // that line runs with none.
            Resources.Load<InterrogationCanvas>("Interrogations/Interrogation1").nodes.OfType<InterrogationSpeechNode>()
                .First(n => n.name == "Question").GetCharacterAnimations().Clear();
            StartInterrogation();
            Assert.InRange(Subtitle.maxVisibleCharacters, 2, 20);
            NextLine();
            Assert.StartsWith("Why should I tell you anything?", Subtitle.text);
        }

        [Fact]
        public void AChoicePressedWhileItsLineIsTypedStillTakesItsBranch()
        {
            StartInterrogation();
            // After one line change the suspect's line is still being typed when 'Press him' is
            // picked. That branch goes to the doubt line without a clue popup.
            NextLine();
            Assert.True(Subtitle.maxVisibleCharacters < Subtitle.text.Length);
            Player.Click(Gui + "Choices/Choice1");
            Player.Wait(3f);
            Assert.Equal("(Something doesn't add up...)", Subtitle.text);
            Assert.Null(Player.Find("MainCanvas/CluePopup(Clone)"));
        }
    
        // The board and its intro cinematic are a location that a world map button opens.
        static void OpenMindResolvingFromTheMap()
        {
            LevelsManifest.LoadWorldMap();
            Player.Frame();
            // Asserting the result of the click stops the test here if the click did not take.
            Assert.True(Player.Click("WorldMapCanvas/Pages/Page1/MindResolving"));
        }

        static string PopupText(string path) => Player.Find("MainCanvas/" + path).GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Checks the current state of the popup animator's base layer.
        /// </summary>
        static bool InState(string popup, string state) =>
            Player.Find("MainCanvas/" + popup).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        [Fact]
        public void CinematicChoicePausesTheDirectorShowsTheOutcomeThenGoesOn_PicturePopupsCloseOnTaps()
        {
            OpenMindResolvingFromTheMap();
            // After 1.5 s the director is expected to be paused on the choice popup with the first
            // photo showing.
            Player.Wait(1.5f);
            PlayableDirector director = CineDirectorController.Instance.Director;
            Assert.Equal(PlayState.Paused, director.state);
            Assert.Equal("Doubt Jackie", PopupText("CineMultipleChoicePopup(Clone)/Choice1/Label"));
            Assert.True(InState("MobilePhotosPopup(Clone)", "Photo00"));

            Player.Click("MainCanvas/CineMultipleChoicePopup(Clone)/Choice1");
            Player.Wait(3f);
            Assert.Null(Player.Find("MainCanvas/CineMultipleChoicePopup(Clone)"));
            Assert.Equal("You'll see that I was right.", PopupText("Subtitles/Window/Text"));
            // The outcome subtitle keeps the director paused; only the tap that closes it resumes
            // playback and moves the photos on.
            Assert.Equal(PlayState.Paused, director.state);

            Player.Tap(new Vector2(100, 100));
            Assert.Null(Player.Find("MainCanvas/Subtitles/Window"));
            Assert.Equal(PlayState.Playing, director.state);
            Assert.True(InState("MobilePhotosPopup(Clone)", "Photo01"));

            Player.Wait(1f);
            Assert.Equal("A wedding ring", PopupText("CluePopup(Clone)/Name"));
            // Each clue popup closes on a tap, and the last tap also ends the eyes effect and the
            // photos popup.
            Player.Tap(new Vector2(100, 100));
            Player.Wait(0.2f);
            Assert.Null(Player.Find("MainCanvas/CluePopup(Clone)"));
            Assert.True(InState("MobilePhotosPopup(Clone)", "Photo02"));

            Player.Wait(2f);
            Assert.NotNull(Player.Find("MainCanvas/JackieEyesEffectPopup(Clone)"));
            Assert.Equal("A torn letter", PopupText("CluePopup(Clone)/Name"));
            Player.Tap(new Vector2(100, 100));
            Player.Wait(1f);
            Assert.Null(Player.Find("MainCanvas/CluePopup(Clone)"));
            Assert.Null(Player.Find("MainCanvas/JackieEyesEffectPopup(Clone)"));
            Assert.Null(Player.Find("MainCanvas/MobilePhotosPopup(Clone)"));
        }

        [Fact]
        public void ACinematicChoiceWhoseCharacterIsNotInTheSceneStillShowsItsOutcomeThenGoesOn()
        {
            OpenMindResolvingFromTheMap();
            Player.Wait(1.5f);
            // Jackie is deactivated before choosing, so the outcome must still show and playback
            // must still resume without that character.
            Player.Find("Cinematic/Jackie").SetActive(false);
            Player.Click("MainCanvas/CineMultipleChoicePopup(Clone)/Choice1");
            Player.Wait(3f);
            Assert.Equal("You'll see that I was right.", PopupText("Subtitles/Window/Text"));
            Player.Tap(new Vector2(100, 100));
            Assert.Equal(PlayState.Playing, CineDirectorController.Instance.Director.state);
        }

        [Fact]
        public void ASubtitleOpenedAsAnotherCloses_RunsItsOwnCloseActionOnTheNextTap()
        {
            var subtitles = Singleton<SubtitleManager>.Instance;
            int closed = 0;
            // The first window's close action opens the second window while the first is closing.
            // The count shows that the second window's action runs once, on the next tap and not
            // on the first.
            subtitles.OpenWithText("First", true, () => subtitles.OpenWithText("Second", true, () => closed++));
            Player.Tap(new Vector2(100, 100));
            Assert.Equal("Second", Player.Find("MainCanvas/Subtitles/Window/Text").GetComponent<TextMeshProUGUI>().text);
            Player.Tap(new Vector2(100, 100));
            Assert.Null(Player.Find("MainCanvas/Subtitles/Window"));
            Assert.Equal(1, closed);
        }

        [Fact]
        public void OnTheBoardTheRightPairLinksIntoANewClue_AWrongOneFailsAndGoesBack_CloseReturnsToTheMap()
        {
            int linked = 0;
            // Registered with this test as owner, so that UnregisterFromAllEvents at the end
            // removes it.
            GameEventSystem.Events.onCluesLinked.AddListener(() => linked++, this);
            OpenMindResolvingFromTheMap();
            Player.Frame();
            // Hiding the cinematic leaves the board usable without playing the intro.
            Player.Find("Cinematic").SetActive(false);
            Player.Wait(0.5f);
            // Positions are read up front because the ring is removed once it is linked.
            Vector2 ring = Player.Find("Board/Clues/Ring").transform.position;
            Vector2 letter = Player.Find("Board/Clues/Letter").transform.position;

            Player.Drag("Board/Clues/Necklace", letter);
            Player.Wait(1.5f);
            Assert.Equal("These have nothing to do with each other.", Player.Find("Board/Result").GetComponent<TextMeshProUGUI>().text);
            // A wrong pair sends the dragged clue back to its start position and raises no link
            // event.
            Assert.Equal(new Vector2(-500, 150), ((RectTransform)Player.Find("Board/Clues/Necklace").transform).anchoredPosition);
            Assert.NotNull(Player.Find("Board/Clues/Letter"));
            Assert.Equal(0, linked);

            Player.Drag("Board/Clues/Necklace", ring);
            Player.Wait(1f);
            Assert.Equal("The necklace and the ring belong together!", Player.Find("Board/Result").GetComponent<TextMeshProUGUI>().text);
            // The right pair replaces both clues with the new one and raises the event once.
            Assert.Null(Player.Find("Board/Clues/Necklace"));
            Assert.Null(Player.Find("Board/Clues/Ring"));
            Assert.NotNull(Player.Find("Board/Clues/Engagement"));
            Assert.Equal(1, linked);
            Player.Drag("Board/Clues/Engagement", letter);
            Player.Wait(1f);
            // Dropping the new clue on the letter leaves the previous result text in place.
            Assert.Equal("The necklace and the ring belong together!", Player.Find("Board/Result").GetComponent<TextMeshProUGUI>().text);

            // Close takes the board back to the world map.
            Player.Click("Board/Close");
            Player.Wait(0.5f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            GameEventSystem.UnregisterFromAllEvents(this);
        }
    }
}
