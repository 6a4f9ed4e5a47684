/*
 * Drives each mini-game, gesture game and the hidden mouse with the input a player would give,
 * through the Player helper that finds objects by hierarchy path, clicks, drags, taps and lets
 * time pass, then checks the window, score, animator state or event that results. Every test
 * starts from the main frame opened in the constructor. Mini-games start either straight from
 * Launch with a preset loaded from Resources, or inside a level by serving a customer at a station
 * through ServeCustomerAsking. World positions go through OnScreen before they feed drags and
 * taps, while the gesture tests drag to transform positions as they stand. The last test checks
 * the navmesh triangulation of an L-shaped outline by triangle count, containment and total area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MiniGame2Tests : PlayerTest, IDisposable
    {
        /// <summary>
        /// Removes every listener registered with this test as owner, then runs the base teardown;
        /// that order leaves no handler of this test holding its lists once the base teardown runs.
        /// </summary>
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        /// <summary>
        /// Tests that need a running level call StartLevel on top of this main frame.
        /// </summary>
        public MiniGame2Tests()
        {
            OpenMainFrameWithoutMenu();
        }

        /// <summary>
        /// Drops z from the world position; callers pass the result straight to Drag without
        /// OnScreen.
        /// </summary>
        static Vector2 At(string path) => Player.Find(path).transform.position;

        /// <summary>
        /// Loads the mini-game asset from MiniGames/&lt;game&gt;/&lt;game&gt; and the preset from
        /// the same folder, so the two names must match the folder layout; the returned object is
        /// the loaded asset itself, and tests read its FinalScore after the game ends.
        /// </summary>
        static MiniGame Launch(string game, string preset)
        {
            var miniGame = Resources.Load<MiniGame>("MiniGames/" + game + "/" + game);
            miniGame.Tutorial = false; // a later play: the first one is the tutorial
            // The single frame after Run lets the window be created before the caller looks it up
            // by path.
            miniGame.Run(null, false, Resources.Load<ALSATO.MiniGames.MiniGamePreset>("MiniGames/" + game + "/" + preset));
            Player.Frame();
            return miniGame;
        }

        // The pointer reaches the point and stays there a while.
        static Vector2[] Hold(Vector2 point) => new[] { point, point, point };

        /// <summary>
        /// Projects a world point through the main camera; the Vector2 conversion drops the depth
        /// that WorldToScreenPoint puts in z.
        /// </summary>
        static Vector2 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>
        /// Each game with its level preset is left untouched: nothing may finish in the first 29
        /// seconds, and by 32 seconds the game must have reported itself once, scored 0 and removed
        /// its "&lt;name&gt;Window(Clone)". This brackets the time limit between those two waits.
        /// </summary>
        [Theory]
        [InlineData("LockPicking", "LockPickingLevel")]
        [InlineData("Molecules", "MoleculesLevel")]
        [InlineData("SmellSkills", "SmellSkillsLevel")]
        [InlineData("UVLamp", "UVLampLevel")]
        [InlineData("Puzzle", "PuzzleLevel")]
        [InlineData("Symbols", "SymbolsLevel")]
        [InlineData("MentalPalace", "MentalPalaceLevel")]
        public void MiniGame_LeftAlone_TimesOutWithNoHeart(string name, string preset)
        {
            var closed = new List<MiniGame>();
            // The listener has this test as owner, so Dispose removes it.
            GameEventSystem.Events.miniGameFinished.AddListener(g => closed.Add(g), this);
            var game = Launch(name, preset);
            Player.Wait(29);
            Assert.Empty(closed);
            Player.Wait(3);
            Assert.Equal(new[] { game }, closed);
            Assert.Equal(0, game.FinalScore);
            Assert.Null(Player.Find(name + "Window(Clone)"));
        }

        // In a level, the games that show a copy of the hero hold it in their window: no copy stays once they are over.
        [Fact]
        public void TheHerosCopyInAGameLeavesWithItsWindow()
        {
            // Each pass also checks that the copy left by the previous game is gone before the
            // next game starts, because the null check at the end comes before the next launch.
            StartLevel(3);
            foreach (string name in new[] { "MentalPalace", "SmellSkills", "Symbols" })
            {
                CheatManager.Run("CheatLaunchMiniGame", name);
                // FindObjectOfType returns null until the copy exists; the wait gives it up to 3
                // seconds.
                Assert.True(Player.WaitUntil(() => UnityEngine.Object.FindObjectOfType<CinematicCharacter>(), 3));
                CheatManager.Run("FinishMiniGame");
                // The cheat ends the game, but the window can take up to 10 seconds to leave; the
                // copy is checked only after it has gone.
                Assert.True(Player.WaitUntil(() => !Player.Find(name + "Window(Clone)"), 10));
                Assert.Null(UnityEngine.Object.FindObjectOfType<CinematicCharacter>());
            }
        }

        [Fact]
        public void LockPicking_PickTurnedToTheGoodSlot_Wins()
        {
            var game = Launch("LockPicking", "LockPickingLevel");
            Transform slot = Player.Find("LockPickingWindow(Clone)/Background/Lock/Slot0").transform;
            // target is the angle of the slot's up vector, in radians between -π and π; step is 5°
            // carrying target's sign, so the path turns the short way from angle 0. Mathf.Sign
            // gives 1 for 0, so a target of 0 yields no steps and a path of target alone.
            float target = Mathf.Atan2(slot.up.y, slot.up.x), step = Mathf.Sign(target) * 5 * Mathf.Deg2Rad;
            // Example: target 1 rad with a step of about 0.0873 gives 11 steps, 0.087 to 0.96,
            // then 1.0 exactly; each angle becomes a point 2 world units from the slot centre,
            // projected to the screen.
            var path = Enumerable.Range(1, (int)(target / step)).Select(i => i * step).Append(target)
                .Select(a => OnScreen(slot.position + 2 * new Vector3(Mathf.Cos(a), Mathf.Sin(a)))).ToArray();
            Player.Drag("LockPickingWindow(Clone)/Background/Pick/Mask/Handle", path);
            Player.Wait(3);
            Assert.Null(Player.Find("LockPickingWindow(Clone)"));
            Assert.True(game.FinalScore > 0);
        }

        [Fact]
        public void Molecules_EachDraggedOntoItsShadow_Wins()
        {
            var game = Launch("Molecules", "MoleculesLevel");
            const string background = "MoleculesWindow(Clone)/Background/";
            // (3, 2) is not Molecule0's shadow, so the molecule must still be there after the
            // drop.
            Player.Drag(background + "Molecule0", Hold(OnScreen(new Vector3(3, 2))));
            Player.Wait(1);
            Assert.NotNull(Player.Find(background + "Molecule0"));
            // (3, -2) is its shadow: the molecule is taken away and Destination0 shows its Shown
            // child.
            Player.Drag(background + "Molecule0", Hold(OnScreen(new Vector3(3, -2))));
            Player.Wait(1);
            Assert.Null(Player.Find(background + "Molecule0"));
            Assert.NotNull(Player.Find(background + "Destination0/Shown"));
            // Molecule1 at (3, 2) is the last match and ends the game; the earlier wrong drop does
            // not lower the score from 3.
            Player.Drag(background + "Molecule1", Hold(OnScreen(new Vector3(3, 2))));
            Player.Wait(1);
            Assert.Null(Player.Find("MoleculesWindow(Clone)"));
            Assert.Equal(3, game.FinalScore);
        }

        [Fact]
        public void SmellSkills_AWrongFlavourCountsAMistake_TheOneTheIndicatorPointsToWins()
        {
            // The tutorial preset is used here, while Launch has still set Tutorial to false.
            var game = Launch("SmellSkills", "SmellSkillsTutorial");
            const string setup = "SmellSkillsWindow(Clone)/Background/Setup1/";
            string[] flavours = { "Rose", "Lemon", "Pepper", "Smoke" };
            // The indicator's z rotation, in quarter turns, indexes the flavours.
            // localEulerAngles.z lies in [0, 360), so the rounding gives 0 to 4 and % 4 folds 4
            // back to 0: 180° gives 2 (Pepper), 350° gives 3.89, then 4, then 0 (Rose).
            int pointed = Mathf.RoundToInt(Player.Find("FlavourIndicator").transform.localEulerAngles.z / 90) % 4;
            // The flavour after the pointed one is always wrong; the window must stay open after
            // it.
            Player.Click(setup + flavours[(pointed + 1) % 4]);
            Assert.NotNull(Player.Find("SmellSkillsWindow(Clone)"));
            Player.Click(setup + flavours[pointed]);
            Player.Wait(1);
            Assert.Null(Player.Find("SmellSkillsWindow(Clone)"));
            // The wrong click beforehand still leaves the score at 3.
            Assert.Equal(3, game.FinalScore);
        }

        [Fact]
        public void UVLamp_LightHeldOverEachPrint_Wins()
        {
            var game = Launch("UVLamp", "UVLampLevel");
            const string setup = "UVLampWindow(Clone)/Background/Setup1/";
            // The lamp follows the finger, half a unit to the left and up.
            Player.Tap(OnScreen(new Vector3(-3.5f, 0.5f)));
            // Two seconds of light reveal Print0 only; Print1 stays, and the first CheckBoxes
            // child's Animator is switched on to mark the one print found.
            Player.Wait(2);
            Assert.Null(Player.Find(setup + "Print0"));
            Assert.NotNull(Player.Find(setup + "Print1"));
            Assert.True(Player.Find("UVLampWindow(Clone)/Background/CheckBoxes").transform.GetChild(0).GetComponent<Animator>().enabled);
            // The second tap moves the lamp over Print1, which completes the game with the full
            // score.
            Player.Tap(OnScreen(new Vector3(3.5f, -2.5f)));
            Player.Wait(2);
            Assert.Null(Player.Find("UVLampWindow(Clone)"));
            Assert.Equal(3, game.FinalScore);
        }

        [Fact]
        public void Puzzle_PiecesDraggedIntoTheirSlots_Win()
        {
            var game = Launch("Puzzle", "PuzzleLevel");
            const string background = "PuzzleWindow(Clone)/Background/";
            // Slot positions are read from their transforms after this wait, then converted to
            // screen points.
            Player.Wait(0.5f);
            Vector2 slotA = OnScreen(Player.Find(background + "Puzzles/Puzzle1/SlotA").transform.position);
            Vector2 slotB = OnScreen(Player.Find(background + "Puzzles/Puzzle1/SlotB").transform.position);
            // Both drops are wrong: PieceC never fits SlotA and PieceA belongs in SlotA, not
            // SlotB.
            Player.Drag(background + "Pieces/PieceC", Hold(slotA));
            Player.Drag(background + "Pieces/PieceA", Hold(slotB));
            Player.Wait(0.5f);
            // A wrong drop returns the piece to its place in the tray, (-5, -3) in world units for
            // PieceA.
            Assert.Equal(new Vector3(-5, -3), Player.Find(background + "Pieces/PieceA").transform.position);
            // PieceC is never placed; PieceA and PieceB alone finish the game, and the score stays
            // 3 despite the wrong drops.
            Player.Drag(background + "Pieces/PieceA", Hold(slotA));
            Player.Drag(background + "Pieces/PieceB", Hold(slotB));
            Player.Wait(1);
            Assert.Null(Player.Find("PuzzleWindow(Clone)"));
            Assert.Equal(3, game.FinalScore);
        }

        [Fact]
        public void Symbols_TruePiecesOfEachSymbolFound_WinOnce()
        {
            var finished = new List<MiniGame>();
            GameEventSystem.Events.miniGameFinished.AddListener(g => finished.Add(g), this);
            var game = Launch("Symbols", "SymbolsTutorial");
            const string field = "SymbolsWindow(Clone)/Background/Field";
            // The tutorial lays the pieces out in the symbol's order: two true ones and a fake for each.
            foreach (int piece in new[] { 1, 0, 0, 1, 0 })
            {
                // Field's children are looked up again on each click, and 0.7 seconds pass between
                // clicks.
                Player.Click(Player.Find(field).transform.GetChild(piece).gameObject);
                Player.Wait(0.7f);
            }
            // After the last click the second master slot shows the moon symbol's sprite.
            Assert.Equal("symbol_moon", Player.Find("SymbolsWindow(Clone)/Background/Container/Master1").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Player.Wait(2);
            Assert.Null(Player.Find("SymbolsWindow(Clone)"));
            // The list holds this game exactly once: a second finish report would fail here.
            Assert.Equal(new[] { game }, finished);
            Assert.Equal(3, game.FinalScore);
        }

        [Fact]
        public void MentalPalace_GoodWordsTappedScore_ABadWordCostsTime()
        {
            var game = Launch("MentalPalace", "MentalPalaceLevel");
            var window = Player.Find("MentalPalaceWindow(Clone)").GetComponent<ALSATO.MiniGames.MiniGameWindow>();
            Player.Wait(1.5f);
            // Three Word(Clone) texts are on screen after 1.5 seconds.
            Assert.Equal(3, Player.FindText("Word(Clone)").Count);
            // FindText entries read "<path> text=\"<word>\" at <position>"; one GoodWord text must
            // hold one of the three listed words.
            Assert.Contains(Player.FindText("Text"), t => new[] { "clue", "motive", "witness" }.Any(w => t.Contains("GoodWord(Clone)/Text text=\"" + w + "\" at ")));
            Player.Click(Player.Find("GoodWord(Clone)"));
            // Time left is read right after a good word, so the drop below comes from the bad word
            // alone.
            int before = window.GetTimeLeft();
            Player.Click(Player.Find("BadWord(Clone)"));
            // A bad word takes more than 2900 of GetTimeLeft's units.
            Assert.True(window.GetTimeLeft() < before - 2900);
            Player.Wait(1);
            Player.Click(Player.Find("GoodWord(Clone)"));
            // After the second good word the game has up to 30 seconds to end by itself; the final
            // score is 10.
            Assert.True(Player.WaitUntil(() => !Player.Find("MentalPalaceWindow(Clone)"), 30));
            Assert.Equal(10, game.FinalScore);
        }

        // Seated, sent to its station and served: the customer's service opens its game.
        static Customer ServeCustomerAsking(string service, string station, string sprite)
        {
            Customer c = null;
            // The customer is assigned inside the wait so it is kept afterwards; the assignment's
            // result is tested as a bool, so with no matching customer HasBalloon is never read.
            // The wait allows up to 120 seconds for that customer to arrive and show a balloon.
            Assert.True(Player.WaitUntil(() => (c = CustomerSpawner.Instance.activeCustomers.FirstOrDefault(x => x.currentOrder?.service.name == service)) && c.Character.HasBalloon(), 120));
            // Clicking the balloon selects the customer and the station click sends them there;
            // the balloon sprite is then checked before the second station click serves them.
            Player.Click(c.Character.GetBalloon().gameObject);
            Player.Click("Location1/" + station);
            Assert.True(Player.WaitUntil(c.IsAskingForService));
            Assert.Equal(sprite, c.Character.GetBalloon().GetComponentInChildren<UnityEngine.UI.Image>().sprite.name);
            Player.Click("Location1/" + station);
            return c;
        }

        /// <summary>
        /// Compares the exact state type, so a state derived from AskForCheckoutState would not
        /// count.
        /// </summary>
        static bool AsksForTheTill(Customer c) => c.GetCurrentStateType() == typeof(ALSATO.States.AskForCheckoutState);

        [Fact]
        public void Level3sRepairCustomer_OpensThePuzzleOnItsTutorial_WonByMoves_ThenAsksForTheTill()
        {
            // Paths are rooted at MiniGameCanvas because the window here opens from a level, not
            // from Launch.
            const string window = "MiniGameCanvas/PuzzleWindow(Clone)", tutorial = window + "/TutorialPosition/MinigameTutorial(Clone)";
            StartLevel(3);
            Customer customer = ServeCustomerAsking("Repair", "Bathtub", "service_repair");
            // The Puzzle asset's first play in this level shows its tutorial.
            Assert.True(Player.WaitUntil(() => Player.Find(tutorial)));
            Assert.Equal("Drag each piece into its place in the picture.", Player.Find(tutorial + "/Message").GetComponent<TMPro.TextMeshProUGUI>().text);
            Player.Wait(1);
            Assert.Equal(80, Player.Find(tutorial + "/MinigameCharacter(Clone)").GetComponent<Character>().GetCurrentFacialExpressionSettings().mouthSmileLeft); // happy
            foreach (string piece in new[] { "A", "B" })
            {
                // Each piece goes straight to its matching slot, A into SlotA and B into SlotB,
                // with no wrong drop.
                Player.Drag(window + "/Background/Pieces/Piece" + piece, Hold(OnScreen(Player.Find(window + "/Background/Puzzles/Puzzle1/Slot" + piece).transform.position)));
            }
            Assert.True(Player.WaitUntil(() => AsksForTheTill(customer), 10));
            Assert.Null(Player.Find(window));
            // The score and the Tutorial flag are read from the shared Puzzle asset after the
            // game; Tutorial reads false once the tutorial play is over.
            Assert.Equal(3, Resources.Load<MiniGame>("MiniGames/Puzzle/Puzzle").FinalScore);
            Assert.False(Resources.Load<MiniGame>("MiniGames/Puzzle/Puzzle").Tutorial);
        }

        [Fact]
        public void ACorrectMovePlaysTheWindowsCorrectAnimationAndSound_TheLastOneTheCompletedSound()
        {
            Launch("Molecules", "MoleculesLevel");
            const string background = "MoleculesWindow(Clone)/Background/";
            var window = Player.Find("MoleculesWindow(Clone)").GetComponent<Animator>();
            // Names of the clips on every AudioSource playing at the moment it is called.
            string[] Playing() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
            Player.Drag(background + "Molecule0", Hold(OnScreen(new Vector3(3, -2))));
            // The Correct state and its sound are checked with no wait after the drop.
            Assert.True(window.GetCurrentAnimatorStateInfo(0).IsName("Correct"));
            Assert.Contains("minigame_correct", Playing());
            Player.Wait(1);
            // One second later the window's Animator is back in Idle.
            Assert.True(window.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            // The last match plays the completed sound.
            Player.Drag(background + "Molecule1", Hold(OnScreen(new Vector3(3, 2))));
            Assert.Contains("minigame_completed", Playing());
        }

        // As a hero service starts its game (with no customer here).
        static List<SimpleGame> PlaySimpleGame(ResultGame game)
        {
            var finished = new List<SimpleGame>();
            // The list itself is the listener's owner, not the test.
            GameEventSystem.Events.simpleGameFinished.AddListener(g => finished.Add(g), finished);
            // The command runs with only gameToStart set; the frame after it lets the first
            // gesture appear.
            new StartGameWithClient { gameToStart = game }.Execute();
            Player.Frame();
            return finished;
        }

        /// <summary>
        /// Returns null when no "&lt;name&gt;(Clone)" is found, so Assert.Null on it checks the
        /// gesture has gone.
        /// </summary>
        static BaseGesture Gesture(string name) => Player.Find(name + "(Clone)")?.GetComponent<BaseGesture>();

        // Points around a gesture's circle (radius 200) from one angle to another, in steps of 60 degrees.
        static Vector2[] Turn(string gesture, float fromDegrees, float toDegrees)
        {
            // Centre and points are in the gesture's transform units, used without OnScreen.
            Vector2 center = Player.Find(gesture).transform.position;
            // Example: 90 to -270 spans 360°, giving 6 steps at 30, -30, -90, -150, -210 and -270
            // degrees, one clockwise turn; 0 to -90 gives ceil(1.5) = 2 steps of 45°; equal angles
            // give no steps and an empty path.
            int steps = Mathf.CeilToInt(Mathf.Abs(toDegrees - fromDegrees) / 60);
            // The start angle is left out: the first point is one step along, and the last lands
            // exactly on toDegrees.
            return Enumerable.Range(1, steps).Select(i => Mathf.Lerp(fromDegrees, toDegrees, i / (float)steps) * Mathf.Deg2Rad)
                .Select(a => center + 200 * new Vector2(Mathf.Cos(a), Mathf.Sin(a))).ToArray();
        }

        [Fact]
        public void SimpleGame_SwipeThenCircle_PlayedWithDrags()
        {
            var finished = PlaySimpleGame(Resources.Load<HeroService>("SimpleGames/GestureService").resultGame);
            Assert.Equal("DRAG", Player.Find("SwipeGesture(Clone)/Cursor/Label").GetComponent<TMPro.TextMeshProUGUI>().text);
            Vector2 c = At("SwipeGesture(Clone)/Cursor");
            Player.Drag("SwipeGesture(Clone)/Cursor", c + new Vector2(300, 0));
            // 300 units right give progress 0.6 to one decimal place.
            Assert.Equal(0.6f, Gesture("SwipeGesture").TotalProgress, 1);
            // At 600 units the swipe completes and gives way to the circle gesture.
            Player.Drag("SwipeGesture(Clone)/Cursor", c + new Vector2(600, 0));
            Player.Wait(0.5f);
            Assert.Null(Gesture("SwipeGesture"));
            // One full counterclockwise turn finishes the game; exactly one finish is reported.
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 0, 360));
            Player.Wait(0.5f);
            Assert.Single(finished);
        }

        [Fact]
        public void SimpleGame_SwipeLoopThenRubThenTouchGauges()
        {
            var finished = PlaySimpleGame(Resources.Load<SimpleGame>("SimpleGames/SwipeLoopAndGauges"));
            Vector2 start = At("SwipeGesture(Clone)/Arrow/Start"), end = At("SwipeGesture(Clone)/Arrow/End");
            // "x2" shows the loop swipe needs two passes.
            Assert.Equal("x2", Player.Find("SwipeGesture(Clone)/Count").GetComponent<TMPro.TextMeshProUGUI>().text);
            Player.Drag("SwipeGesture(Clone)/Cursor", end);
            // One pass from start to end is half the loop.
            Assert.Equal(0.5f, Gesture("SwipeGesture").TotalProgress, 2);
            Player.Drag("SwipeGesture(Clone)/Cursor", start);
            Player.Wait(0.2f);

            // The swipe returning to start completes the loop; the rub that follows reuses the
            // SwipeGesture name.
            BaseGesture rub = Gesture("SwipeGesture");
            Assert.Equal("RUB", Player.Find("SwipeGesture(Clone)/Cursor/Label").GetComponent<TMPro.TextMeshProUGUI>().text);
            // The rub already shows between 0.1 and 0.25 of progress right after it appears.
            Assert.InRange(rub.TotalProgress, 0.1f, 0.25f);
            Player.Wait(1);
            // Left alone for a second the rub's progress falls to 0.
            Assert.Equal(0f, rub.TotalProgress);
            Assert.Equal(0.5f, Player.Find("SwipeGesture(Clone)/Gauge/Container/Fill").transform.localScale.x, 2); // an empty gauge keeps its least scale
            // Three strokes fill the rub, and a new gesture object takes the name.
            Player.Drag("SwipeGesture(Clone)/Cursor", end, start, end);
            Player.Wait(0.2f);
            Assert.NotSame(rub, Gesture("SwipeGesture"));

            Assert.Equal("CLICK", Player.Find("SwipeGesture(Clone)/Cursor/Label").GetComponent<TMPro.TextMeshProUGUI>().text);
            Player.Click("SwipeGesture(Clone)/Cursor");
            // Each click adds half, so two clicks finish the touch gesture and the game.
            Assert.Equal(0.5f, Gesture("SwipeGesture").TotalProgress, 1);
            Player.Click("SwipeGesture(Clone)/Cursor");
            Player.Wait(0.2f);
            Assert.Null(Gesture("SwipeGesture"));
            Assert.Single(finished);
        }

        [Fact]
        public void SimpleGame_CircleLoopThenGauge()
        {
            var finished = PlaySimpleGame(Resources.Load<SimpleGame>("SimpleGames/CircleLoopAndGauge"));
            // A quarter turn clockwise leaves the loop's progress at 0.
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 0, -90));
            Assert.Equal(0f, Gesture("CircleGesture").TotalProgress);
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 0, 360));
            // One counterclockwise turn is half the loop, so the next turn completes it.
            Assert.Equal(0.5f, Gesture("CircleGesture").TotalProgress, 1);
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 0, 360));
            // The gauge starts a quarter full and empties while it is not turned.
            BaseGesture gauge = Gesture("CircleGesture");
            Assert.Equal(GestureType.GaugeCircle, gauge.Params.gestureType);
            Assert.InRange(gauge.TotalProgress, 0f, 0.25f);
            // One clockwise turn from 90° brings the gauge to between 0.3 and 0.9.
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 90, -270));
            Assert.InRange(gauge.TotalProgress, 0.3f, 0.9f);
            // Three clockwise turns, 18 steps of 60°, fill the gauge and finish the game.
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 90, -990));
            Player.Wait(0.2f);
            Assert.Single(finished);
        }

        // Level 3's last customer asks the massage table for the gesture service; the test serves nobody else.
        [Theory]
        [InlineData(0f, true)]
        [InlineData(9f, false)]
        public void GestureCustomer_QuickActionRaisesTheMood_ElseItExpires(float pause, bool quick)
        {
            var told = new List<string>();
            StartLevel(3);
            Customer c = null;
            Assert.True(Player.WaitUntil(() => (c = CustomerSpawner.Instance.activeCustomers.FirstOrDefault(x => x.currentOrder?.service.name == "GestureService")) && c.Character.HasBalloon(), 120));
            Player.Click(c.Character.GetBalloon().gameObject);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(c.IsAskingForService));
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => Gesture("SwipeGesture"), 10));
            // The mood baseline is taken once the swipe appears, and the listeners are added only
            // then, so earlier events are not recorded.
            int mood = c.mood.GetCurrentMood();
            // Each entry records the event, whether it concerns this customer, and the mood change
            // since the baseline.
            GameEventSystem.Events.quickAction.AddListener(x => told.Add("quick " + (x == c) + " " + (x.mood.GetCurrentMood() - mood)), this);
            GameEventSystem.Events.quickActionExpired.AddListener(x => told.Add("expired " + (x == c) + " " + (x.mood.GetCurrentMood() - mood)), this);
            Vector2 start = At("SwipeGesture(Clone)/Cursor");
            // pause 0 acts at once; pause 9 lets the chance to act pass first.
            Player.Wait(pause);
            Player.Drag("SwipeGesture(Clone)/Cursor", start + new Vector2(600, 0));
            Assert.True(Player.WaitUntil(() => Gesture("CircleGesture"), 1));
            Assert.True(c.IsAskingForService()); // served once the game is played
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 0, 360));
            Player.Wait(0.5f);
            // Exactly one entry: a quick action raises the mood by 1, an expired one leaves it
            // unchanged.
            Assert.Equal(new[] { quick ? "quick True 1" : "expired True 0" }, told);
        }

        // Level 2's last customer asks the massage table for the gauges: a loop swipe, a rub, then touches.
        [Fact]
        public void GaugeCustomer_ItsServiceAsksForTheLoopRubAndTouchGestures_ThenTheTill()
        {
            StartLevel(2);
            Customer c = ServeCustomerAsking("GaugeService", "MassageTable", "service_gauges");
            Assert.True(Player.WaitUntil(() => Gesture("SwipeGesture"), 10));
            Vector2 start = At("SwipeGesture(Clone)/Arrow/Start"), end = At("SwipeGesture(Clone)/Arrow/End");
            // The service runs a loop swipe, a gauge swipe, then a gauge touch, each checked by
            // its gesture type in turn.
            Assert.Equal(GestureType.LoopSwipe, Gesture("SwipeGesture").Params.gestureType);
            Player.Drag("SwipeGesture(Clone)/Cursor", end);
            Player.Drag("SwipeGesture(Clone)/Cursor", start);
            Player.Wait(0.2f);
            Assert.Equal(GestureType.GaugeSwipe, Gesture("SwipeGesture").Params.gestureType);
            // Three strokes fill the gauge swipe; two clicks then complete the touch gauge.
            Player.Drag("SwipeGesture(Clone)/Cursor", end, start, end);
            Player.Wait(0.2f);
            Assert.Equal(GestureType.GaugeTouch, Gesture("SwipeGesture").Params.gestureType);
            Player.Click("SwipeGesture(Clone)/Cursor");
            Player.Click("SwipeGesture(Clone)/Cursor");
            Assert.True(Player.WaitUntil(() => AsksForTheTill(c), 10));
        }

        // Level 3's customer of a massage and a decoding then asks the massage table for the circles: a loop of two turns, then the gauge.
        [Fact]
        public void DecodingCustomer_ThenAsksForTheLoopAndGaugeCircles_ThenTheTill()
        {
            StartLevel(3);
            Customer c = null;
            // The customer is chosen by the last order in its parameter list, not by its current
            // order.
            Assert.True(Player.WaitUntil(() => (c = CustomerSpawner.Instance.activeCustomers.FirstOrDefault(x => x.Parameters.orderList.Last().service.name == "CircleService")) && c.Character.HasBalloon(), 120));
            Player.Click(c.Character.GetBalloon().gameObject);
            // The first order is served at the massage table before the decoding order.
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(c.IsAskingForService));
            Player.Click("Location1/MassageTable");
            ServeCustomerAsking("Decoding", "Bathtub", "service_decoding");
            Assert.True(Player.WaitUntil(() => Player.Find("MiniGameCanvas/SymbolsWindow(Clone)"), 10));
            // The cheat ends the Symbols game instead of playing it.
            CheatManager.Run("FinishMiniGame");
            ServeCustomerAsking("CircleService", "MassageTable", "service_circles");
            Assert.True(Player.WaitUntil(() => Gesture("CircleGesture"), 10));
            Assert.Equal(GestureType.LoopCircle, Gesture("CircleGesture").Params.gestureType);
            // Two counterclockwise turns, 12 steps of 60°, complete the loop circle.
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 0, 720));
            Player.Wait(0.2f);
            Assert.Equal(GestureType.GaugeCircle, Gesture("CircleGesture").Params.gestureType);
            // Three clockwise turns fill the gauge circle, after which the customer goes to the
            // till.
            Player.Drag("CircleGesture(Clone)/Cursor", Turn("CircleGesture(Clone)", 90, -990));
            Assert.True(Player.WaitUntil(() => AsksForTheTill(c), 10));
        }

        [Fact]
        public void Mouse_ShownByItsCheat_IsFoundOnceByAClick()
        {
            var found = new List<FindTheMouseGame>();
            GameEventSystem.Events.mouseFound.AddListener(m => found.Add(m), this);
            // The mouse is created from its prefab outside any level; one frame lets its Animator
            // reach Hidden.
            var mouse = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Mouse")).GetComponent<FindTheMouseGame>();
            Player.Frame();
            Assert.True(mouse.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
            CheatManager.Run("ShowMouse");
            Player.Frame();
            Assert.True(mouse.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shown"));
            // Two clicks still report the mouse only once, and it ends in Caught.
            Player.Click("Mouse(Clone)");
            Player.Click("Mouse(Clone)");
            Assert.Equal(new[] { mouse }, found);
            Assert.True(mouse.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Caught"));
            // The found message text is checked exactly.
            Assert.Equal("You've found Carl!", mouse.MessageMouseFound);
        }

        [Fact]
        public void Mouse_HiddenInLevel2_SeenForItsTime_FoundByAClickOnlyThen_IsSavedAndShownOnTheMapsDay2()
        {
            StartLevel(3);
            // In level 3 there is no Mouse object once play has started.
            Assert.True(Player.WaitUntil(() => ALSATO.LevelScheduling.LevelScheduler.Instance.IsInGamePlay()));
            Assert.Null(Player.Find("Mouse"));
            StartLevel(2);
            // Level 2 is restarted after StartLevel; the frame lets its Mouse exist before the
            // lookup.
            ALSATO.LevelScheduling.LevelScheduler.RestartLevel();
            Player.Frame();
            var mouse = Player.Find("Mouse").GetComponent<Animator>();
            bool Shown() => mouse.GetCurrentAnimatorStateInfo(0).IsName("Shown");
            // Up to 60 seconds for the mouse to show; its sprite renderer is on while it is shown.
            Assert.True(Player.WaitUntil(Shown, 60));
            Assert.True(mouse.GetComponent<SpriteRenderer>().enabled);
            Player.Wait(5.5f);
            Assert.True(Shown());
            // Still shown after 5.5 seconds, then hidden within the next second.
            Assert.True(Player.WaitUntil(() => !Shown(), 1)); // after its 6 s
            Assert.False(mouse.GetComponent<SpriteRenderer>().enabled);
            // A click while hidden does nothing: the state stays Hidden.
            Player.Click("Mouse");
            Assert.True(mouse.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
            Assert.True(Player.WaitUntil(Shown, 60));
            // Once it shows again a single click catches it.
            Player.Click("Mouse");
            Assert.True(mouse.GetCurrentAnimatorStateInfo(0).IsName("Caught"));
            CheatManager.Run("IncreaseScoreBy100"); // a star, so that the shift's result is saved
            Assert.True(Player.WaitUntil(() => Player.Find("MainCanvas/EndOfShiftPopup(Clone)"), 80));
            // The level result saved for Level2 records the mouse as found.
            Assert.True(ScoreSystem.GetLevelResult(Resources.Load<Level>("Levels/Level2")).mouseFound);
            Player.Wait(2);
            Player.Click("MainCanvas/EndOfShiftPopup(Clone)/Continue");
            // Continuing after the popup moves the mouse to the map's Day2 object, with none left
            // under Day1.
            Assert.True(Player.WaitUntil(() => Player.Find("Day2/Mouse"), 10));
            Assert.Null(Player.Find("Day1/Mouse"));
            // No log line may report a coroutine that failed to start.
            Assert.DoesNotContain(Player.Logs, l => l.Contains("Coroutine couldn't be started"));
        }

        [Fact]
        public void Mouse_OnHard_IsSeenForThreeQuartersOfItsTime()
        {
            // GameDifficulty.Current is static; the Hard asset is set before the level starts.
            GameDifficulty.Current = Resources.Load<GameDifficulty>("Difficulties/Hard");
            StartLevel(2);
            var mouse = Player.Find("Mouse").GetComponent<Animator>();
            bool Shown() => mouse.GetCurrentAnimatorStateInfo(0).IsName("Shown");
            Assert.True(Player.WaitUntil(Shown, 60));
            // Still shown at 4.3 seconds, and hidden within half a second after that.
            Player.Wait(4.3f);
            Assert.True(Shown());
            Assert.True(Player.WaitUntil(() => !Shown(), 0.5f)); // after its 6 s shortened to 4.5 s
        }

        [Fact]
        public void NavmeshTriangulation_CutsAConcaveOutlineIntoEarsThatStayInside()
        {
            // An L, drawn clockwise (y up): the triangulation turns it round and cuts n - 2 ears.
            var outline = new[] { new Vector2(0, 0), new Vector2(0, 2), new Vector2(1, 2), new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, 0) };
            // Six points give 4 = n - 2 triangles.
            var triangles = new GameObject("Navmesh").AddComponent<ProjectedNavmesh>().Triangulate(outline);
            Assert.Equal(4, triangles.Count);
            var l = new Polygon(outline);
            float area = 0;
            foreach (Triangle t in triangles)
            {
                // SetIndices must find all three corners among the outline's points.
                Assert.True(t.SetIndices(outline));
                // The indices it finds map back to the same points, in the same order.
                Assert.Equal(new[] { t.Points[0], t.Points[1], t.Points[2] }, new[] { outline[t.A], outline[t.B], outline[t.C] });
                // Each triangle's centroid must lie inside the L.
                Vector2 centre = (t.Points[0] + t.Points[1] + t.Points[2]) / 3;
                Assert.True(l.PointInPolygon(centre.x, centre.y));
                // Half the absolute cross product is taken as each triangle's area.
                area += Mathf.Abs(ProjectedNavmesh.CrossProductLength(t.Points[0].x, t.Points[0].y, t.Points[1].x, t.Points[1].y, t.Points[2].x, t.Points[2].y)) / 2;
            }
            // The areas must add up to the L's area: the 2 by 2 square minus the missing unit
            // square is 3, checked to four decimals.
            Assert.Equal(3f, area, 4);
            // (1.5, 1.5) lies in the L's cut-out corner, so the polygon test must call it outside.
            Assert.False(l.PointInPolygon(1.5f, 1.5f));
        }
    }
}
