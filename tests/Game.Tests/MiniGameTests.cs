/*
 * Drives each mini-game through player input and the game's cheats, then checks the window, its
 * hearts and the event stream. The constructor opens the main frame and adds four listeners, owned
 * by the test, that append one line to a shared list for each started, completed, finished (with
 * final score) and closed event. Dispose removes those listeners before the base cleanup. Tests
 * launch a game by cheat, act with Player drags, clicks and waits, then compare the whole recorded
 * event list. The helpers read hearts, screen points and sprite names from the window hierarchy,
 * and SolveChromatography pairs tiles with strips by sprite name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALSATO;
using ALSATO.MiniGames;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the event list starts empty and holds only
    /// what the current test's games raise.
    /// </summary>
    public class MiniGameTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// Hierarchy path of the Chromatography window clone. The theory below builds the other
        /// windows' paths the same way, as "MiniGameCanvas/&lt;name&gt;Window(Clone)".
        /// </summary>
        const string Chroma = "MiniGameCanvas/ChromatographyWindow(Clone)";
        /// <summary>
        /// Events in the order they were raised. Assertions compare the whole list, so a missing,
        /// extra or reordered event fails the test.
        /// </summary>
        readonly List<string> events = new List<string>();

        /// <summary>
        /// Each listener is registered with this test as its owner, and Dispose passes that same
        /// owner to UnregisterFromAllEvents.
        /// </summary>
        public MiniGameTests()
        {
            OpenMainFrameWithoutMenu();
            EventHolder e = GameEventSystem.Events;
            e.miniGameStarted.AddListener(g => events.Add("started " + g.name), this);
            e.miniGameCompleted.AddListener(g => events.Add("completed " + g.name), this);
            // A win with every heart logs "finished Chromatography 3". A time-out logs a score of
            // 0.
            e.miniGameFinished.AddListener(g => events.Add("finished " + g.name + " " + g.FinalScore), this);
            e.miniGameClosed.AddListener(g => events.Add("closed " + g.name), this);
        }

        /// <summary>
        /// The class lists IDisposable again, so the interface call maps to this hiding method. The
        /// listeners are dropped first, and the base cleanup runs after.
        /// </summary>
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        /// <summary>
        /// Loads the asset at MiniGames/&lt;name&gt;/&lt;name&gt;, such as
        /// MiniGames/Chromatography/Chromatography. Its Tutorial flag decides whether the next
        /// launch shows the tutorial.
        /// </summary>
        static MiniGame Game(string name) => Resources.Load<MiniGame>("MiniGames/" + name + "/" + name);

        /// <summary>
        /// Visits every Heart(Clone) under the top bar's Timer in hierarchy order. A heart reads
        /// "full" when its Slot/Full child is active in the hierarchy and "empty" otherwise, so
        /// three hearts give an array such as { "full", "full", "empty" }.
        /// </summary>
        static string[] Hearts(string window) => Player.Find(window + "/TopBar/MiniGameTopBar(Clone)/Timer").GetComponentsInChildren<Transform>()
            .Where(t => t.name == "Heart(Clone)").Select(h => h.Find("Slot/Full").gameObject.activeInHierarchy ? "full" : "empty").ToArray();

        /// <summary>
        /// Projects the object's world position to screen pixels through the main camera. The tests
        /// use these points as drop targets and to compare where things sit.
        /// </summary>
        static Vector2 ScreenOf(string path) => Camera.main.WorldToScreenPoint(Player.Find(path).transform.position);

        /// <summary>
        /// Reads the sprite the Image currently shows. That sprite's name is how the tests tell
        /// tiles, strips and soles apart.
        /// </summary>
        static string SpriteOf(string path) => Player.Find(path).GetComponent<Image>().overrideSprite.name;

        // The player's way: each result strip names its sample; drag that sample onto the strip.
        static void SolveChromatography(int slots = 3)
        {
            for (int i = 0; i < slots; i++)
            {
                // Renaming the strip's sprite gives the sample to look for: "chroma_result_C"
                // becomes "chroma_sample_C".
                string sample = SpriteOf(Chroma + "/Slots/Slot" + i + "/Result").Replace("result", "sample");
                // Searches holders 0 to 5. Player.Find's result is tested as a Unity object, so
                // holders whose tile is missing are skipped, as in the tutorial layout. First
                // throws if no tile matches.
                string tile = Enumerable.Range(0, 6).Select(t => Chroma + "/Tiles/Holder" + t + "/Tile")
                    .First(t => Player.Find(t) && SpriteOf(t) == sample);
                Assert.True(Player.Drag(tile, ScreenOf(Chroma + "/Slots/Slot" + i)));
                // Gives each drop time to play out before the next strip's sprite is read.
                Player.Wait(0.3f);
            }
        }

        [Fact]
        public void CheatOpensTheGame_FirstPlayIsTheTutorialWithNoTimer_WonByDragsWithEveryHeart()
        {
            // The asset's Tutorial flag has not been cleared yet, so this launch opens the
            // tutorial layout.
            CheatManager.Run("CheatLaunchMiniGame", "Chromatography");
            Player.Frame();
            Assert.Equal("Drag each sample onto the strip of the same colours.",
                Player.Find(Chroma + "/TutorialPosition/MinigameTutorial(Clone)/Message").GetComponent<TextMeshProUGUI>().text);
            // The tutorial lays out no tile in Holder3, while the level preset does (see the later
            // cheat test).
            Assert.Null(Player.Find(Chroma + "/Tiles/Holder3/Tile"));
            Assert.Equal("chroma_result_C", SpriteOf(Chroma + "/Slots/Slot0/Result"));

            // The tutorial has no timer: after 25 s every heart is still full. A later play loses
            // a heart within 6 s.
            Player.Wait(25f);
            Assert.Equal(new[] { "full", "full", "full" }, Hearts(Chroma));

            // The tutorial's first strip takes the third sample: the first one is refused, flashes red and goes back.
            string first = Chroma + "/Tiles/Holder0/Tile";
            Assert.True(Player.Drag(first, ScreenOf(Chroma + "/Slots/Slot0")));
            Player.Frame();
            // One frame after the refusal, a green channel below 0.5 shows the tile tinted red.
            Assert.True(Player.Find(first).GetComponent<Image>().color.g < 0.5f);
            Player.Wait(0.5f);
            // Half a second later the refused tile sits back on its holder's screen point, with no
            // CheckMark shown.
            Assert.Equal(ScreenOf(Chroma + "/Tiles/Holder0"), ScreenOf(first));
            Assert.False(Player.Find(first + "/CheckMark"));

            SolveChromatography();
            Player.Wait(1f);
            Assert.Null(Player.Find(Chroma));
            // A win raises completed before closed, and finished comes last with all three hearts
            // as the score.
            Assert.Equal(new[] { "started Chromatography", "completed Chromatography", "closed Chromatography", "finished Chromatography 3" }, events);
            // Winning clears the asset's Tutorial flag, so later launches use the level preset.
            Assert.False(Game("Chromatography").Tutorial);
        }

        [Theory]
        [InlineData("Chromatography")]
        [InlineData("ColdReading")]
        [InlineData("Footprint")]
        [InlineData("ListeningSkills")]
        [InlineData("ObjectAnalyze")]
        public void LaterPlayUsesTheLevelPreset_HeartsGoOutWithTime_TimeOutScoresNothing(string name)
        {
            string window = "MiniGameCanvas/" + name + "Window(Clone)";
            // Clearing the flag on the loaded asset makes the cheat launch skip the tutorial.
            Game(name).Tutorial = false;
            CheatManager.Run("CheatLaunchMiniGame", name);
            Player.Frame();
            Assert.Null(Player.Find(window + "/TutorialPosition/MinigameTutorial(Clone)"));

            // Timeline: one heart is gone by 6 s, all three by 16 s, and the window is gone by 21
            // s. No completed event is raised, and the score is 0.
            Player.Wait(6f);
            Assert.Equal(new[] { "full", "full", "empty" }, Hearts(window));
            Player.Wait(10f);
            Assert.Equal(new[] { "empty", "empty", "empty" }, Hearts(window));
            Player.Wait(5f);
            Assert.Null(Player.Find(window));
            Assert.Equal(new[] { "started " + name, "closed " + name, "finished " + name + " 0" }, events);
        }

        [Fact]
        public void Cheats_RefuseASecondGame_FreezeTheTimer_ForceTheTutorial_FinishTheGame_ResetTheTutorial()
        {
            Game("Chromatography").Tutorial = false;
            CheatManager.Run("CheatLaunchMiniGame", "Chromatography");
            Player.Frame();
            // A second launch while Chromatography runs is refused with a logged error. The
            // running game stays, still on its level preset, as the tile in Holder3 shows.
            CheatManager.Run("CheatLaunchMinigameWithParams", "ColdReading");
            Assert.Contains("Error: Can't start ColdReading, Chromatography is already running", Player.Logs);
            Assert.Null(Player.Find("MiniGameCanvas/ColdReadingWindow(Clone)"));
            Assert.NotNull(Player.Find(Chroma + "/Tiles/Holder3/Tile"));

            // The cheat is a toggle, and its label reports the unlimited state. The finally block
            // runs the cheat again to switch it back, whatever the asserts inside do.
            CheatManager.Run("MoreTimeForMinigame");
            try
            {
                Assert.Equal("Minigames time unlimited", CheatManager.Find("MoreTimeForMinigame").Label);
                Player.Wait(25f);
                Assert.Equal(new[] { "full", "full", "full" }, Hearts(Chroma));
            }
            finally
            {
                CheatManager.Run("MoreTimeForMinigame");
            }
            // Ending the game by cheat skips the completed event but still reports a final score
            // of 3.
            CheatManager.Run("FinishMiniGame");
            Player.Frame();
            Assert.Null(Player.Find(Chroma));
            Assert.Equal(new[] { "started Chromatography", "closed Chromatography", "finished Chromatography 3" }, events);

            // While this toggle is on, Footprint opens with its tutorial. The finally block turns
            // the toggle off again.
            CheatManager.Run("ToggleForceMinigameTuto");
            try
            {
                CheatManager.Run("CheatLaunchMiniGame", "Footprint");
                Player.Frame();
                Assert.NotNull(Player.Find("MiniGameCanvas/FootprintWindow(Clone)/TutorialPosition/MinigameTutorial(Clone)"));
            }
            finally
            {
                CheatManager.Run("ToggleForceMinigameTuto");
            }
            // Resetting by name sets the asset's Tutorial flag back to true.
            CheatManager.Run("ResetMinigameTutorial", "Chromatography");
            Assert.True(Game("Chromatography").Tutorial);
        }

        [Fact]
        public void LevelClearedWhileOpen_TheWindowGoesWithoutFinishing()
        {
            CheatManager.Run("CheatLaunchMiniGame", "Chromatography");
            Player.Frame();
            // Clearing the level removes the window at once. Only the start was recorded, and no
            // popup is left on the stack.
            GameEventSystem.Events.onClearLevel.Invoke();
            Player.Frame();
            Assert.Null(Player.Find(Chroma));
            Assert.Equal(new[] { "started Chromatography" }, events);
            Assert.Empty(PopupManager.stack);
        }

        [Fact]
        public void Level3sAnalysisCustomer_SeatedAndServed_OpensChromatographyWithItsTutorial_WonItRaisesTheMood()
        {
            StartLevel(3);
            // The second active customer of level 3 is the one ordering the Analysis service.
            Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 2);
            Customer customer = CustomerSpawner.Instance.activeCustomers[1];
            Assert.Equal("Analysis", customer.currentOrder.service.name);
            Player.WaitUntil(() => customer.Character.HasBalloon());
            Player.Click(customer.Character.GetBalloon().gameObject);
            // The first click on the table seats the customer. The second click, made after the
            // customer asks, serves them and opens the game.
            Player.Click("Location1/MassageTable");
            Player.WaitUntil(customer.IsAskingForService);
            Assert.True(Player.WaitUntil(() => customer.mood.GetCurrentMood() == 1)); // left waiting: no quick-service heart
            int moodAtEnd = 0;
            // This listener is owned by the test, so Dispose removes it. It captures the mood at
            // the moment the game finishes.
            GameEventSystem.Events.miniGameFinished.AddListener(g => moodAtEnd = customer.mood.GetCurrentMood(), this);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => Player.Find(Chroma + "/TutorialPosition/MinigameTutorial(Clone)")));
            Player.Wait(1f);
            SolveChromatography();
            Player.Wait(1f);
            Assert.Null(Player.Find(Chroma));
            Assert.Contains("finished Chromatography 3", events);
            // The mood was 1 while the customer waited, and a three-heart win leaves it at 1 + 3.
            Assert.Equal(1 + 3, moodAtEnd);
        }

        [Fact]
        public void ColdReading_EachDetailClickedFillsASlot_TheLastWinsTheGame()
        {
            const string window = "MiniGameCanvas/ColdReadingWindow(Clone)";
            CheatManager.Run("CheatLaunchMiniGame", "ColdReading");
            Player.Wait(0.6f);
            // Slot heights are read before any click, because the window, and the slots with it,
            // are gone once the last detail wins.
            float[] slots = Player.Find(window + "/Slots").GetComponentsInChildren<Minigame_Slot>().Select(s => Player.ScreenPoint(s.gameObject).y).ToArray();
            Assert.Equal(3, slots.Length);
            foreach (string description in new[] { "A worn hat: he travels a lot.", "A silk scarf: he wants to look rich.", "Muddy shoes: he came on foot." })
            {
                // Each click on the first ElementPosition(Clone) fills the next slot with the next
                // description, in the listed order.
                Assert.True(Player.Click(window + "/CharacterPosition/Elements/ElementPosition(Clone)"));
                Assert.Contains(description, Player.Find(window + "/Slots").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
                Player.Wait(0.6f);
            }
            Assert.Null(Player.Find(window));
            Assert.All(slots, y => Assert.InRange(y, 100f, Screen.height - 100f)); // each slot, 200 high, lies within the screen
            Assert.Equal(new[] { "started ColdReading", "completed ColdReading", "closed ColdReading", "finished ColdReading 3" }, events);
        }

        [Fact]
        public void Footprint_GroundPlacedUnderAWrongSoleDoesNotWin_TheMatchingSoleDoes()
        {
            const string window = "MiniGameCanvas/FootprintWindow(Clone)";
            CheatManager.Run("CheatLaunchMiniGame", "Footprint");
            Player.Frame();
            // The ground's footprint sprite, renamed from "footprint" to "shape", names the sole
            // that matches.
            string sole = SpriteOf(window + "/Ground/Footprint").Replace("footprint", "shape");
            string[] buttons = Enumerable.Range(0, 3).Select(i => window + "/Buttons/Button" + i).ToArray();
            // Picks a button whose shape is wrong, so the drags below must not win.
            Player.Click(buttons.First(b => SpriteOf(b + "/Shape") != sole));
            foreach (Vector2 to in new[] { new Vector2(760, 440), new Vector2(1160, 640), new Vector2(1060, 340), new Vector2(960, 540) })
            {
                // Each drag must end within 12 px of its target, and the window must stay open
                // afterwards.
                Assert.True(Player.Drag(window + "/Ground", to));
                Assert.True((ScreenOf(window + "/Ground") - to).magnitude < 12f, "short of " + to); // only the drag threshold behind
            }
            Player.Wait(1f);
            Assert.NotNull(Player.Find(window));

            // The matching button puts its sprite on the window's Shape, and the game closes
            // within half a second.
            Player.Click(buttons.First(b => SpriteOf(b + "/Shape") == sole));
            Assert.Equal(sole, SpriteOf(window + "/Shape"));
            Player.Wait(0.5f);
            Assert.Null(Player.Find(window));
            // Index 3 is the fourth entry, after started, completed and closed.
            Assert.Equal("finished Footprint 3", events[3]);
        }

        [Fact]
        public void Footprint_PresetRepeatingASole_HasTooFewSolesForTheButtons_IsRefusedWithoutFreezing()
        {
            // Instantiate makes a copy, so changing its footprints leaves the loaded asset as it
            // was.
            var preset = UnityEngine.Object.Instantiate(Resources.Load<ALSATO.MiniGames.Footprint.FootprintMinigamePreset>("MiniGames/Footprint/FootprintLevel"));
            // With one sole repeated, only two distinct soles remain for three buttons.
            preset.footprints = new[] { preset.footprints[0], preset.footprints[0], preset.footprints[1] };
            // Running on a worker task with a 5000 ms cap turns a hang into a failed assert
            // instead of a stalled test run.
            Assert.True(System.Threading.Tasks.Task.Run(() => Game("Footprint").Run(null, false, preset)).Wait(5000), "the buttons' loop froze");
            Assert.Contains("Error: Not enough sprites defined in the game preset", Player.Logs);
        }

        [Fact]
        public void ListeningSkills_WaveSlidAndHeldUnderTheVoiceWins()
        {
            const string window = "MiniGameCanvas/ListeningSkillsWindow(Clone)";
            CheatManager.Run("CheatLaunchMiniGame", "ListeningSkills");
            Player.Frame();
            Assert.Equal("I was at the harbour all night, ask the fishermen.", Player.Find(window + "/Balloon/Text").GetComponent<TextMeshProUGUI>().text);
            Vector2 from = ScreenOf(window + "/Draggable"), mask = ScreenOf(window + "/MainWave/Mask");
            // The slider follows the finger from where the drag began, a finger's few pixels after the press.
            var target = new Vector2(mask.x + 10f * Mathf.Sign(mask.x - from.x), from.y);
            // The window is still open after 0.5 s and closed after 1 s, so the wave has to stay
            // under the voice for that long.
            Assert.True(Player.Drag(window + "/Draggable", target, target));
            Player.Wait(0.5f);
            Assert.NotNull(Player.Find(window));
            Player.Wait(0.5f);
            Assert.Null(Player.Find(window));
            Assert.Equal("finished ListeningSkills 3", events[3]);
        }

        [Fact]
        public void ListeningSkills_TheWaveAtTheMirrorPositionDoesNotWin_TheSpeakerKeepsItsFace()
        {
            const string window = "MiniGameCanvas/ListeningSkillsWindow(Clone)";
            CheatManager.Run("CheatLaunchMiniGame", "ListeningSkills");
            Player.Wait(0.5f);
            // A neutral face has eyelidsDownLeft equal to 10, and the last assert checks the face
            // is still neutral.
            Assert.Equal(10, Player.Find(window + "/CharacterPlace/MinigameCharacter(Clone)").GetComponent<Character>().GetCurrentFacialExpressionSettings().eyelidsDownLeft); // neutral
            Transform main = Player.Find(window + "/MainWave").transform, good = Player.Find(window + "/Draggable/Wave/GoodWave").transform;
            // Where the wave's good part sits at the voice's x mirrored around the middle.
            Vector3 mirror = Player.Find(window + "/Draggable").transform.position + new Vector3(-main.position.x - good.position.x, 0);
            Vector2 from = ScreenOf(window + "/Draggable"), to = Camera.main.WorldToScreenPoint(mirror);
            var target = new Vector2(to.x + 10f * Mathf.Sign(to.x - from.x), from.y);
            Assert.True(Player.Drag(window + "/Draggable", target, target));
            Player.Wait(2f);
            // The good part must sit at the mirrored x to one decimal place, yet the game keeps
            // running.
            Assert.Equal(-main.position.x, good.position.x, 1);
            Assert.NotNull(Player.Find(window));
        }

        [Fact]
        public void ObjectAnalyze_GlassHeldOverEachClueFindsIt_TheLastWins()
        {
            const string window = "MiniGameCanvas/ObjectAnalyzeWindow(Clone)";
            CheatManager.Run("CheatLaunchMiniGame", "ObjectAnalyze");
            Player.Wait(0.6f); // the top bar's opening begins the game
            // The glass sits above the finger; the zoomed object moves against it, so a clue shows at half its offset.
            Assert.True(Player.Drag(window + "/Glass", new Vector2(1110, 540)));
            Player.Wait(2f);
            // After the first drag only one of the two slots holds a clue's text.
            Assert.Equal(new[] { "A nick in the blade.", "" }, Player.Find(window + "/Slots").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            Assert.True(Player.Drag(window + "/Glass", new Vector2(910, 440)));
            // The second clue fills the last slot, and the window closes within 3 s.
            Player.Wait(3f);
            Assert.Null(Player.Find(window));
            Assert.Equal(new[] { "started ObjectAnalyze", "completed ObjectAnalyze", "closed ObjectAnalyze", "finished ObjectAnalyze 3" }, events);
        }
    }
}
