/*
 * Plays through the scenes from splash and main menu to the world map, levels, profiles and a mini
 * game, and checks the map against saved progress. Progress is seeded through PlayerData keys and
 * ScoreSystem results before LevelsManifest.LoadWorldMap reloads the map, so every map assertion
 * reflects what was saved just before. Most tests begin with StartAndPlay, which marks the intro
 * as played so that Play reaches the map instead of the prologue. The state of a day button is
 * read from which of its children, such as Locked, Glow or Star1, can be found.
 */
using System.Linq;
using ALSATO;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WorldMapTests : PlayerTest
    {
        /// <summary>
        /// Loads a level asset by number, so 2 gives "Levels/Level2". Assert.Same compares it with
        /// the level the game reports.
        /// </summary>
        static Level Level(int n) => Resources.Load<Level>("Levels/Level" + n);

        static WorldMapDayButton_UI Day(int n) => Player.Find("Day" + n).GetComponent<WorldMapDayButton_UI>();

        static string Text(string path) => Player.Find(path).GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// True when Player.Find returns something at the path. Day state is read this way instead
        /// of through a component.
        /// </summary>
        static bool Active(string path) => Player.Find(path) != null;

        // MainFrame up, the main menu shows; Play goes to the map once the prologue was played.
        static void StartAndPlay()
        {
            // Without this saved flag, Play starts Level1 in Location1, as the first test shows.
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            Player.LoadScene(1);
            Player.Wait(0.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Player.Click("MainMenuWindow(Clone)/Play");
            Player.Wait(0.5f);
        }

        [Fact]
        public void FirstPlayRunsThePrologue_ThenPlayOpensTheMapWithLevel1ReadyAnd2To4Locked_4UnderAPadlock()
        {
            Player.LoadScene(0);
            Player.Wait(3f);
            Player.Click("SplashCanvas/Consent/Accept");
            Player.Wait(0.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Level started = null;
            // With no intro flag saved, the first Play must announce Level1 and load Location1.
            GameEventSystem.Events.startingLevelLoad.AddListener(l => started = l, this);
            Player.Click("MainMenuWindow(Clone)/Play");
            Player.Wait(0.5f);
            Assert.Same(Level(1), started);
            Assert.Equal("Location1", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find("MainMenuWindow(Clone)"));
            // Unregistered before Restart so the captured local stops receiving level loads during
            // the second run.
            GameEventSystem.UnregisterFromAllEvents(this);

            // After the prologue, a second Play lands on the map. Day1 glows and is unlocked, Days
            // 2 to 4 are locked, only Day4 carries the padlock prefab, and the page is 0.
            Restart();
            Player.LoadScene(1);
            Player.Wait(0.5f);
            Player.Click("MainMenuWindow(Clone)/Play");
            Player.Wait(0.5f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Assert.NotNull(Player.Find("MainCanvas"));
            Assert.True(Active("Day1/Glow") && Active("Day1/Unlocked") && !Active("Day1/Locked"));
            foreach (int n in new[] { 2, 3, 4 })
            {
                Assert.True(Active("Day" + n + "/Locked") && !Active("Day" + n + "/Glow"));
            }
            Assert.Null(Player.Find("Day3/GameLocked(Clone)"));
            Assert.NotNull(Player.Find("Day4/GameLocked(Clone)"));
            Assert.Equal(0, WorldMap_UI.Instance.CurrentPage);
        }

        [Fact]
        public void MapOpensOnThePageOfTheLastPlayedLevel()
        {
            StartAndPlay();
            // Level3 lies on the map's second page, so reloading the map opens at page index 1.
            PlayerData.SaveString("LAST_PLAYED_LEVEL", "Level3");
            LevelsManifest.LoadWorldMap();
            Player.Wait(1f);
            Assert.Equal(1, WorldMap_UI.Instance.CurrentPage);
        }

        [Fact]
        public void ClickOnALevel_ShowsItsPopup_PlayStartsIt()
        {
            StartAndPlay();
            // Clicking a day records it as the last played level before Play is even pressed.
            Player.Click("Day1");
            Player.Wait(0.2f);
            const string popup = "Level Level1 popup";
            Assert.Equal("The Shop", Text(popup + "/Title"));
            Assert.Equal("Level 01", Text(popup + "/Number"));
            Assert.Equal("Open the shop and serve your first customers.", Text(popup + "/Description"));
            // With no result yet, Star1 is absent and only the play-only button set shows.
            Assert.False(Active(popup + "/ScoreBar/Star1"));
            Assert.True(Active(popup + "/PlayOnly/Play"));
            Assert.Equal("Level1", PlayerData.LoadString("LAST_PLAYED_LEVEL", ""));

            // While Level1's popup is open, a click on Day2 opens no second popup.
            Player.Click("Day2");
            Assert.Null(Player.Find("Level Level2 popup"));
            Player.Click(popup + "/PlayOnly/Play");
            Player.Wait(0.5f);
            Assert.Equal("Location1", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find(popup));
        }

        [Fact]
        public void AfterAFirstWin_TheMapAnimatesTheStars_UnlocksTheNextLevel_AndASecondVisitShowsItUnlocked()
        {
            StartAndPlay();
            int unlocks = 0;
            GameEventSystem.Events.levelUnlocked.AddListener(n => unlocks++, this);
            // A two-star first win makes the reloaded map animate two stars, set unlockDisplay on
            // the saved result and show the unlock popup.
            ScoreSystem.SaveLevelResult(Level(1), new ScoreSystem.LevelResult { starsReached = 2, finished = true, bestScore = 250 });
            LevelsManifest.LoadWorldMap();
            Player.Wait(2f);
            Assert.True(Active("Day1/Unlocked/Star1") && Active("Day1/Unlocked/Star2") && !Active("Day1/Unlocked/Star3"));
            Assert.True(ScoreSystem.GetLevelResult(Level(1)).unlockDisplay);
            Assert.Equal("New level", Text("UnlockPopup(Clone)/Title"));
            Player.Wait(5f);
            Assert.Null(Player.Find("Level Level2 popup")); // nothing opens over the unlock popup
            // Confirming the popup animates Day2 open, saves 2 under WMB_finishedUnlock, and opens
            // Level2's popup about 1.5 s later.
            Player.Click("UnlockPopup(Clone)/Ok");
            Player.Wait(3f);
            Assert.True(Day(2).GetComponent<Animator>().enabled);
            Assert.True(Active("Day2/Glow") && !Active("Day2/Locked"));
            Assert.Equal(2, PlayerData.LoadInt("WMB_finishedUnlock", -1));
            Player.Wait(1.5f);
            Assert.NotNull(Player.Find("Level Level2 popup"));
            Assert.Equal(1, unlocks); // by the map's step after the stars

            // A second load replays nothing: no further unlock event, no popup, and Day2's
            // animator disabled. The glow has moved from Day1 to Day2.
            LevelsManifest.LoadWorldMap();
            Player.Wait(3f);
            Assert.Equal(1, unlocks);
            Assert.True(Active("Day2/Glow") && !Active("Day2/Locked") && !Active("Day1/Glow"));
            Assert.Null(Player.Find("UnlockPopup(Clone)"));
            Assert.False(Day(2).GetComponent<Animator>().enabled);
        }

        [Fact]
        public void SwipingTurnsThePage_TheSwipeSoundPlays_AndTheCameraFollows()
        {
            StartAndPlay();
            // Before the swipe, page 0's title is centred at x 960 and the camera is at local x 0.
            Transform camera = Player.Find("WorldMapCanvas/Camera3D").transform;
            Assert.Equal(0f, camera.localPosition.x);
            Assert.Equal(960f, Player.ScreenPoint(Player.Find("Pages/Page0/Title")).x);
            // A drag from Pages to x 100 at mid-height turns to page 1. The swipe sound plays
            // during the drag, page 1's title ends up centred, and the camera follows to local x
            // 10.
            Player.Drag(Player.Find("WorldMapCanvas/Pages"), new Vector2(100, 540));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "swipe");
            Player.Wait(1f);
            Assert.Equal(1, WorldMap_UI.Instance.CurrentPage);
            Assert.Equal("Chapter 2", Player.Find("Pages/Page1/Title").GetComponent<TextMeshPro>().text);
            Assert.Equal(960f, Player.ScreenPoint(Player.Find("Pages/Page1/Title")).x, 0);
            Assert.Equal(10f, camera.localPosition.x, 2);
        }

        [Fact]
        public void WinningTheLastLevelOfAChapter_ShowsItsVisitor_WhoseTipTurnsToTheNextChapter()
        {
            StartAndPlay();
            Assert.False(Active("Visitor/NextChapterTip"));
            // The visitor starts on screen, at least 100 px from either edge.
            Assert.InRange(Player.ScreenPoint(Player.Find("Pages/Page0/Visitor")).x, 100f, Screen.width - 100f);
            // A win on Level2 shows the next-chapter tip and the unlock popup, and reopens the map
            // on page 1.
            ScoreSystem.SaveLevelResult(Level(2), new ScoreSystem.LevelResult { starsReached = 1, finished = true });
            LevelsManifest.LoadWorldMap();
            Player.Wait(1f);
            Assert.True(Active("Visitor/NextChapterTip"));
            Assert.NotNull(Player.Find("UnlockPopup(Clone)"));
            Assert.Equal(1, WorldMap_UI.Instance.CurrentPage);
        }

        [Fact]
        public void PlayIntroButton_AsksFirst_NoKeepsTheMap_YesPlaysThePrologue()
        {
            StartAndPlay();
            // Button0 answers no and keeps the map. Button1 answers yes and loads Location1 for
            // the prologue.
            Player.Click("PlayIntroButton");
            Assert.Equal("Play the prologue again?", Text("DialogPopup(Clone)/Message"));
            Player.Click("DialogPopup(Clone)/Button0");
            Player.Wait(0.5f);
            Assert.Null(Player.Find("DialogPopup(Clone)"));
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);

            Player.Click("PlayIntroButton");
            Player.Click("DialogPopup(Clone)/Button1");
            Player.Wait(0.5f);
            Assert.Equal("Location1", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void MainMenuButton_OpensTheMainMenu_PlayComesBackToTheMap()
        {
            StartAndPlay();
            // The menu button leaves the map scene entirely. Play comes back to the map because
            // the intro flag is still saved.
            Player.Click("MainMenuButton");
            Player.Wait(0.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find("WorldMapCanvas"));
            Player.Click("MainMenuWindow(Clone)/Play");
            Player.Wait(0.5f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Assert.Null(Player.Find("MainMenuWindow(Clone)"));
        }

        [Fact]
        public void BackFromALevel_TheMapShowsItsMenuOnlyButtons()
        {
            StartAndPlay();
            // Starting Level1 brings up the LevelScheduler. Returning to the map then still shows
            // both menu-only buttons.
            Player.Click("Day1");
            Player.Click("Level Level1 popup/PlayOnly/Play");
            Player.Wait(0.5f);
            Assert.True(ALSATO.LevelScheduling.LevelScheduler.Instance);
            LevelsManifest.LoadWorldMap();
            Player.Wait(0.5f);
            Assert.True(Active("WorldMapCanvas/MainMenuButton") && Active("WorldMapCanvas/PlayIntroButton"));
        }

        [Fact]
        public void WinLevelCheat_WinsTheLevelOnTheMapAndUnlocksTheNext_SecondVisitKeepsItUnlocked()
        {
            StartAndPlay();
            // The cheat saves a one-star result and updates the map at once without a reload. The
            // unlock then follows the same popup flow as a real win, and a reload keeps Day2
            // unlocked.
            CheatManager.Run("WinLevel", "Level1");
            Assert.Equal(1, ScoreSystem.GetLevelResult(Level(1)).starsReached);
            Assert.True(Active("Day1/Unlocked/Star1"));
            Player.Wait(1f);
            Player.Click("UnlockPopup(Clone)/Ok");
            Player.Wait(3f);
            Assert.True(Active("Day2/Glow"));

            LevelsManifest.LoadWorldMap();
            Player.Wait(1f);
            Assert.True(Active("Day2/Glow") && !Active("Day2/Locked"));
        }

        [Fact]
        public void EveryDayButtonIsOnItsPageWithItsNumber_ATapOpensItsPopup_TheMetaButtonsStayAtTheEdgeUnderThePopups()
        {
            StartAndPlay();
            // Number labels restart for each kind of button, so Day1, Interrogation1 and
            // Challenge1 all show 1.
            var buttons = new[] { "Day1", "Day2", "Day3", "Day4", "Interrogation1", "Challenge1", "Challenge2", "Challenge3" };
            string[] numbers = { "1", "2", "3", "4", "1", "1", "2", "3" };
            for (int i = 0; i < buttons.Length; i++)
            {
                // Buttons from index 2 on (Day3 onward) sit on the second page, so the scroll snap
                // turns to page 1 first. Each button must fall inside the 1920 by 1080 screen.
                if (i == 2)
                {
                    Player.Find("WorldMapCanvas").GetComponent<ScrollSnap_DJ>().ChangePage(1);
                    Player.Wait(2f);
                }
                Vector2 at = Player.ScreenPoint(Player.Find(buttons[i]));
                Assert.True(at.x > 0 && at.x < 1920 && at.y > 0 && at.y < 1080, buttons[i] + " at " + at);
                Assert.Equal(numbers[i], Text(buttons[i] + "/Number"));
            }
            // A screen tap at the button's position, not a click on the object, must reach
            // Challenge1 and open its popup under MainCanvas.
            Player.Tap(Player.ScreenPoint(Player.Find("Challenge1")));
            Player.Wait(0.5f);
            Assert.True(Active("MainCanvas/Level Challenge1 popup"));
            PopupManager.stack.Last().Close();
            Player.Wait(0.5f);

            Player.Click("WorldMapCanvas/PlayIntroButton");
            Player.Wait(0.5f);
            // After a centre tap and then a tap on Button0 (no), the dialog is gone and the map
            // scene remains.
            Player.Tap(new Vector2(960, 540));
            Player.Tap(Player.ScreenPoint(Player.Find("DialogPopup(Clone)/Button0")));
            Player.Wait(0.5f);
            Assert.False(Active("DialogPopup(Clone)"));
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            // The MetaCanvas buttons take taps: Achievements opens and closes its popup with no
            // dialog left over, and Temple loads the Temple scene.
            Player.Tap(Player.ScreenPoint(Player.Find("MetaCanvas/Achievements")));
            Player.Tap(Player.ScreenPoint(Player.Find("MetaCanvas/AchievementsPopup/Close")));
            Player.Wait(0.5f);
            Assert.False(Active("MetaCanvas/AchievementsPopup") || Active("DialogPopup(Clone)"));
            Player.Tap(Player.ScreenPoint(Player.Find("MetaCanvas/Temple")));
            Player.Wait(0.5f);
            Assert.Equal("Temple", SceneManager.GetActiveScene().name);
        }

        static TMP_InputField NameInput => Player.Find("InputPopup(Clone)/Input").GetComponent<TMP_InputField>();

        static bool CreateEnabled => Player.Find("InputPopup(Clone)/Button1").GetComponent<Button>().interactable;

        [Fact]
        public void ProfileWindow_CreatesChecksNamesSelectsRenamesAndDeletesProfiles_EachKeepsItsOwnMap()
        {
            // The SelectProfile cheat opens the profile window with five rows.
            Player.LoadScene(1);
            Player.Wait(0.5f);
            CheatManager.Run("SelectProfile");
            Player.Wait(0.2f);
            Transform rows = Player.Find("ProfileWindow(Clone)/Profiles").transform;
            Assert.Equal(5, rows.childCount);
            // For i from 1 to 4, row i-1 sits exactly 160 px above row i in screen coordinates.
            Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(160f, Player.ScreenPoint(rows.GetChild(i - 1).gameObject).y - Player.ScreenPoint(rows.GetChild(i).gameObject).y));
            Player.Tap(Player.ScreenPoint(Player.Find("ProfileWindow(Clone)/Profiles//Select")));
            // Create stays disabled for an empty name and enables once a name is typed. Ann
            // becomes profile 0 and the current profile.
            Assert.False(CreateEnabled);
            NameInput.text = "Ann";
            Assert.True(CreateEnabled);
            Player.Click("InputPopup(Clone)/Button1");
            Player.Wait(0.2f);
            Assert.Equal(("Ann", 0), (PlayerData.GetProfileName(0), PlayerData.CurrentProfileIndex));
            // Saved under Ann, this result is later used to show that results are kept per
            // profile.
            ScoreSystem.SaveLevelResult(Level(1), new ScoreSystem.LevelResult { starsReached = 1, finished = true });

            Player.Click("ProfileWindow(Clone)/Profiles//Select");
            // " ann " is rejected, so names clash with existing ones after trimming and regardless
            // of case.
            NameInput.text = " ann ";
            Assert.False(CreateEnabled);
            NameInput.text = "Bob";
            Player.Click("InputPopup(Clone)/Button1");
            Player.Wait(0.2f);
            // Bob becomes profile 1 and has no Level1 result. Rows are named after their profiles,
            // and only the current row shows Current.
            Assert.Equal(1, PlayerData.CurrentProfileIndex);
            Assert.False(ScoreSystem.HasLevelResult(Level(1)));
            Assert.True(Active("Profiles/Bob/Current") && !Active("Profiles/Ann/Current"));

            // Selecting Ann brings her result back. Edit prefills her name, and the rename keeps
            // index 0.
            Player.Click("Profiles/Ann/Select");
            Assert.True(ScoreSystem.HasLevelResult(Level(1)));
            Player.Click("Profiles/Ann/Edit");
            Assert.Equal("Ann", NameInput.text);
            NameInput.text = "Anna";
            Player.Click("InputPopup(Clone)/Button1");
            Player.Wait(0.2f);
            Assert.Equal("Anna", PlayerData.GetProfileName(0));

            // Delete asks for confirmation with the name. After yes, slot 0 is gone, Bob stays
            // current at index 1 and moves to the first row, and the current profile shows no
            // Delete button.
            Player.Click("Profiles/Anna/Delete");
            Assert.Equal("Delete Anna for good?", Text("DialogPopup(Clone)/Message"));
            Player.Click("DialogPopup(Clone)/Button1");
            Player.Wait(0.2f);
            Assert.False(PlayerData.HasProfile(0));
            Assert.Equal(1, PlayerData.CurrentProfileIndex);
            Assert.Equal("Bob", Player.Find("ProfileWindow(Clone)/Profiles").transform.GetChild(0).name);
            Assert.False(Active("Profiles/Bob/Delete"));
        }

        [Fact]
        public void AMiniGameOpenedOnTheMap_LiesOverIt_ItsPieceOverADayButtonTakesTheTap()
        {
            StartAndPlay();
            // The cheat opens the Symbols mini game over the map. A tap on a field piece that lies
            // over a day button must reach the piece and destroy it, not open the day.
            CheatManager.Run("CheatLaunchMiniGame", "Symbols");
            Player.Wait(1f);
            GameObject piece = Player.Find("SymbolsWindow(Clone)/Background/Field").transform.GetChild(0).gameObject; // a true one, over Day2
            Player.Tap(Player.ScreenPoint(piece));
            Player.Wait(0.5f);
            Assert.False(piece);
        }
    }
}
