/*
 * Plays whole levels through input and time and checks the flow from loading to results. Covered
 * are the order of start events, serving a customer from balloon to station to till, a mood
 * running out, and the end of shift with its score, stars, coins and saved result. Other tests
 * cover the loading screen at each change of location, taps blocked by pause and popups, the game
 * bar, customer calls, difficulty, time bonuses, station swaps and queued work. Listeners are
 * registered with the test as owner and removed in Dispose. LevelScheduler.LevelTime is compared
 * in thousandths of a second.
 */
using System.Linq;
using ALSATO;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LevelTests : PlayerTest, System.IDisposable
    {
        /// <summary>
        /// Removes every listener these tests registered with this as owner before the base
        /// teardown, so their callbacks, which capture a finished test's locals, are not left on
        /// the shared events.
        /// </summary>
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        /// <summary>
        /// Loads a level asset by number: 1 gives "Levels/Level1".
        /// </summary>
        static Level Level(int number) => Resources.Load<Level>("Levels/Level" + number);

        // Starts a level as the world map's Play button does, from the main scene.
        const string Balloon = "Location1/BalloonManager/StationBalloon/StationBalloon(Clone)";
        const string ServiceBalloon = "Location1/BalloonManager/ServiceBalloon/ServiceBalloon(Clone)";

        /// <summary>
        /// Single throws unless exactly one customer is active, so this is called only right after
        /// the first balloon appears, before a second customer comes.
        /// </summary>
        static Customer OnlyCustomer() => CustomerSpawner.Instance.activeCustomers.Single();

        [Fact]
        public void StepsRun_TheIntroPlays_ShiftStarts_CustomersComeOnSchedule()
        {
            var events = new System.Collections.Generic.List<string>();
            GameEventSystem.Events.levelLoaded.AddListener(l => events.Add("loaded " + l.name), this);
            GameEventSystem.Events.levelReady.AddListener(l => events.Add("ready"), this);
            GameEventSystem.Events.loadingScreenClosed.AddListener(() => events.Add("loading closed"), this);
            GameEventSystem.Events.introStarted.AddListener(() => events.Add("intro"), this);
            GameEventSystem.Events.introFinished.AddListener(() => events.Add("intro finished"), this);
            GameEventSystem.Events.startOfShift.AddListener(l => events.Add("shift"), this);
            // Logs each spawn with whole seconds of level time by integer division: a spawn at
            // 9500 shows as "customer at 9". The list then proves the full order from load to the
            // first two spawns.
            GameEventSystem.Events.customerSpawned.AddListener(c => events.Add("customer at " + LevelScheduler.LevelTime / 1000), this);
            StartLevel(1);
            // One second in, the active scene is Location1 and the intro cinematic is playing.
            // Four seconds later it has ended and gameplay has begun.
            Player.Wait(1f);
            Assert.Equal("Location1", SceneManager.GetActiveScene().name);
            Assert.True(LevelScheduler.Instance.IsPlayingCinematic());
            Player.Wait(4f);
            Assert.False(LevelScheduler.Instance.IsPlayingCinematic());
            Assert.True(LevelScheduler.Instance.IsInGamePlay());
            Player.WaitUntil(() => LevelScheduler.LevelTime >= 10000);
            Assert.Equal(new[] { "loaded Level1", "ready", "loading closed", "intro", "intro finished", "shift", "customer at 2", "customer at 9" }, events);
            // By the 10 s mark exactly the two logged customers are active.
            Assert.Equal(2, CustomerSpawner.Instance.activeCustomers.Count);
        }

        [Fact]
        public void SelectedCustomerIsSentToAStation_TheHeroServesIt_ItPaysAtTheTill()
        {
            StartLevel(1);
            Player.WaitUntil(() => Player.Find(Balloon));
            Customer customer = OnlyCustomer();
            // Clicking the balloon raises the customer's hand (selected), and clicking a station
            // then seats it there.
            Player.Click(Balloon);
            Assert.True(customer.handUp);
            Player.Click("Location1/MassageTable");
            Assert.Same(customer, Player.Find("Location1/MassageTable").GetComponent<Station>().GetOccupant());
            Assert.Equal(10, ScoreSystem.Instance.GetScore()); // a quick assign
            // Once the customer asks for service, a second click on the table starts the hero's
            // work on it.
            Player.WaitUntil(customer.IsAskingForService);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => customer.GetComponent<SimpleAnimation>()?.GetState("customer_massage").enabled == true)); // its work plays its clip
            Assert.True(Player.WaitUntil(() => customer.GetCurrentStateType() == typeof(ALSATO.States.AskForCheckoutState)));
            Assert.Equal(5, customer.mood.GetCurrentMood()); // a quick service and the work
            Player.Click("Location1/Till");
            // Its hearts fly to the score bar, which scores them on arrival.
            VFXMovingUI[] hearts = null;
            // Keeps the hearts from the first frame they exist: five of them, one per mood point.
            // The score stays 10 until they land, then reaches 10 + 5 × 10 = 60 within 2 s, with
            // every heart resting on the score bar.
            Assert.True(Player.WaitUntil(() => (hearts = Object.FindObjectsOfType<VFXMovingUI>()).Length > 0));
            Assert.Equal(5, hearts.Length);
            Assert.Equal(10, ScoreSystem.Instance.GetScore());
            Assert.True(Player.WaitUntil(() => ScoreSystem.Instance.GetScore() == 60, 2f)); // a heart each
            Assert.All(hearts, h => Assert.Equal(Player.Find("GameBar/ScoreBar").transform.position, h.transform.position));
        }

        [Fact]
        public void ACustomerSentToTheWrongStation_MakesItBlink()
        {
            StartLevel(1);
            Player.WaitUntil(() => Player.Find(Balloon));
            Player.Click(Balloon);
            Player.Click("Location1/Bathtub");
            var bathtub = Player.Find("Location1/Bathtub").GetComponent<SpriteRenderer>();
            // The bathtub's green falls below 0.5 within 0.5 s, which is its error blink tint, and
            // the station is left without an occupant.
            Assert.True(Player.WaitUntil(() => bathtub.color.g < 0.5f, 0.5f));
            Assert.Null(Player.Find("Location1/Bathtub").GetComponent<Station>().GetOccupant());
            Player.Wait(1f);
            Assert.Equal(Color.white, bathtub.color); // back to its colour after its blinks
        }

        // The first customer served from the waiting room to the till: 60 points.
        static Customer ServeFirstCustomer(bool pay = true)
        {
            Player.WaitUntil(() => Player.Find(Balloon));
            Customer customer = OnlyCustomer();
            Player.Click(Balloon);
            Player.Click("Location1/MassageTable");
            Player.WaitUntil(customer.IsAskingForService);
            Player.Click("Location1/MassageTable");
            Player.WaitUntil(() => customer.GetCurrentStateType() == typeof(ALSATO.States.AskForCheckoutState));
            // With pay false it returns while the customer waits at the till, so callers can test
            // an unpaid exit. With pay true it waits until the customer object is destroyed.
            if (pay)
            {
                Player.Click("Location1/Till");
                Player.WaitUntil(() => !customer);
            }
            return customer;
        }

        [Fact]
        public void ACustomerLeftWaitingAtTheTillLeavesUnpaidWhenItsMoodDies()
        {
            int mood = -1;
            // Keeps the mood of the first exiting customer only; -1 marks "not set yet", and later
            // exits leave the stored value alone.
            GameEventSystem.Events.customerExit.AddListener(c => mood = mood < 0 ? c.mood.GetCurrentMood() : mood, this);
            StartLevel(1);
            Customer customer = ServeFirstCustomer(false);
            // Up to 70 s for the mood at the till to run out. The customer leaves with mood 0, and
            // no till points are added.
            Assert.True(Player.WaitUntil(() => !customer, 70f));
            Assert.Equal(0, mood);
            Assert.Equal(10, ScoreSystem.Instance.GetScore()); // the quick assign only
        }

        [Fact]
        public void UnservedCustomersLeave_TheShiftEnds_TheResultIsShownSavedAndPaid_ContinueGoesToTheWorldMap()
        {
            var left = new System.Collections.Generic.List<int>();
            GameEventSystem.Events.customerExit.AddListener(c => left.Add(c.mood.GetCurrentMood()), this);
            Location loaded = null;
            GameEventSystem.Events.startingLocationLoad.AddListener(l => loaded = l, this);
            StartLevel(1);
            ServeFirstCustomer();
            Assert.True(Player.WaitUntil(() => Player.Find("MainCanvas/EndOfShiftPopup(Clone)"), 70f));
            // The served customer leaves with mood 5 and the two unserved ones with 0, and the
            // popup comes only once 60000 of level time has passed and gameplay has stopped.
            Assert.Equal(new[] { 5, 0, 0 }, left);
            Assert.True(LevelScheduler.LevelTime >= 60000);
            Assert.False(LevelScheduler.Instance.IsInGamePlay());
            Player.Wait(2f);
            // After 2 s the popup shows the score of 60. That is one star and neither reward
            // image, and 10 coins are credited. The saved result is best score 60, one star,
            // finished.
            Assert.Equal("60", Player.Find("MainCanvas/EndOfShiftPopup(Clone)/Score").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.NotNull(Player.Find("MainCanvas/EndOfShiftPopup(Clone)/Star1"));
            Assert.Null(Player.Find("MainCanvas/EndOfShiftPopup(Clone)/Star2"));
            Assert.False(Player.Find("MainCanvas/EndOfShiftPopup(Clone)/MouseReward").GetComponent<UnityEngine.UI.Image>().enabled);
            Assert.False(Player.Find("MainCanvas/EndOfShiftPopup(Clone)/ChallengeReward").GetComponent<UnityEngine.UI.Image>().enabled);
            Assert.Equal(10, Currency.GetAvailableAmount(Currency.eCurrency.coin));
            ScoreSystem.LevelResult result = ScoreSystem.GetLevelResult(Level(1));
            Assert.Equal((60, 1, true), (result.bestScore, result.starsReached, result.finished));

            // Continue starts loading the world map, and Location1 is unloaded within a second.
            Player.Click("MainCanvas/EndOfShiftPopup(Clone)/Continue");
            Player.Wait(1f);
            Assert.Equal("WorldMap", loaded.name);
            Assert.False(SceneManager.GetSceneByName("Location1").isLoaded);
        }

        [Fact]
        public void TheResultPopup_AnimatesTheMouseAndTheDiamondWhenEarned()
        {
            StartLevel(2);
            // Level 2 has a search objective. Its one balloon is clicked, then the mouse is
            // clicked once its animator reaches Shown, and 3 s after the popup both reward
            // animators must be enabled, in Shown, with their images on.
            var search = Object.FindObjectOfType<SearchObjective>();
            Assert.True(Player.WaitUntil(() => search.balloons.Count == 1, 10f));
            Player.Click(search.balloons[0].gameObject);
            var mouse = Player.Find("Mouse").GetComponent<Animator>();
            Assert.True(Player.WaitUntil(() => mouse.GetCurrentAnimatorStateInfo(0).IsName("Shown"), 60));
            Player.Click("Mouse");
            Assert.True(Player.WaitUntil(() => Player.Find("MainCanvas/EndOfShiftPopup(Clone)"), 80));
            Player.Wait(3f);
            foreach (string reward in new[] { "MouseReward", "ChallengeReward" })
            {
                var animator = Player.Find("MainCanvas/EndOfShiftPopup(Clone)/" + reward).GetComponent<Animator>();
                Assert.True(animator.enabled && animator.GetCurrentAnimatorStateInfo(0).IsName("Shown") && animator.GetComponent<UnityEngine.UI.Image>().enabled);
            }
        }

        [Fact]
        public void AFirstShiftWithAnObjectiveDoneButNoStarIsSaved_ItsDiamondIsNotPaidAgainOnAReplay()
        {
            // Played twice. Each time the cheat wins one objective, the shift ends with no star,
            // and the diamond count is 1. After the replay it is still 1, so the objective's
            // diamond is paid on the first play only.
            for (int play = 0; play < 2; play++)
            {
                StartLevel(2);
                Player.WaitUntil(() => LevelScheduler.Instance.IsInGamePlay());
                CheatManager.Run("WinNextObjective");
                Assert.True(Player.WaitUntil(() => Player.Find("MainCanvas/EndOfShiftPopup(Clone)"), 120f));
                Assert.Equal(0, ScoreSystem.Instance.GetStarsReached());
                Assert.Equal(1, Currency.GetAvailableAmount(Currency.eCurrency.diamond));
            }
        }

        [Fact]
        public void EachChangeOfLocationGoesThroughTheLoadingScreen_ALevelClosesItFromItsStep()
        {
            // Each close is logged with the scene active at that moment, so "close Location1"
            // proves the level closed the screen after its scene became active.
            var log = new System.Collections.Generic.List<string>();
            GameEventSystem.Events.requestOpenLoadingScreen.AddListener(() => log.Add("open"), this);
            GameEventSystem.Events.requestCloseLoadingScreen.AddListener(() => log.Add("close " + SceneManager.GetActiveScene().name), this);
            Player.LoadScene(1);
            Player.Wait(0.5f);
            LevelsManifest.LoadWorldMap();
            Player.Wait(0.5f);
            LevelsManifest.StartLevel(Level(1));
            Player.Wait(0.5f);
            // Finishing the level goes back to the world map, and the map's main menu button leads
            // to MainMenu. That gives five open/close pairs, and the loading canvas ends disabled.
            LevelScheduler.Instance.CurrentLevel.Finish();
            Player.Wait(0.5f);
            Player.Click("WorldMapCanvas/MainMenuButton");
            Player.Wait(0.5f);
            Assert.Equal(new[] { "open", "close MainMenu", "open", "close WorldMap", "open", "close Location1", "open", "close WorldMap", "open", "close MainMenu" }, log);
            Assert.False(Player.Find("LoadingCanvas").GetComponent<Canvas>().enabled);
        }

        [Fact]
        public void ThePauseMenuAndAPopupsBlockerStopTapsOnTheWorld_ClosedTheyLetATapSelectTheCustomer()
        {
            StartLevel(1);
            Player.WaitUntil(() => Player.Find(Balloon));
            Customer customer = OnlyCustomer();
            Vector2 balloon = Player.ScreenPoint(Player.Find(Balloon));
            // A tap on the pause button blocks the pointer with the Pause_Menu reason, so a tap on
            // the balloon does not select the customer.
            Player.Tap(Player.ScreenPoint(Player.Find("GameBar/Pause")));
            Assert.True(PointerManager.Instance.IsBlockedBy((int)PointerManager.eBlockedBy.Pause_Menu));
            Player.Tap(balloon);
            Assert.False(customer.handUp);
            Player.Tap(Player.ScreenPoint(Player.Find("PauseMenu(Clone)/Resume")));

            // A dialog popup blocks world taps the same way. Only after it is closed and 0.5 s
            // pass does the same tap select the customer.
            PopupManager.PopWindow(PopupManager.popupList.dialogPopup);
            Player.Frame();
            Player.Tap(balloon);
            Assert.False(customer.handUp);
            PopupManager.stack.Last().Close();
            Player.Wait(0.5f);
            Player.Tap(balloon);
            Assert.True(customer.handUp);
        }

        [Fact]
        public void GameBarShowsScoreAndClock_PauseStopsLevelTimeUntilResumed()
        {
            StartLevel(1);
            Assert.False(Player.Find("GameBar").GetComponent<Canvas>().enabled); // hidden until the shift starts
            Player.Click("GameBar/Pause");
            Assert.Null(Player.Find("MainCanvas/PauseMenu(Clone)")); // not before the shift
            Player.WaitUntil(() => LevelScheduler.LevelTime >= 15000);
            Assert.True(Player.Find("GameBar").GetComponent<Canvas>().enabled);
            // 15000 of a 60000 shift fills the clock to 0.25, compared to two decimals.
            Assert.Equal(0.25f, Player.Find("GameBar/Clock").GetComponent<UnityEngine.UI.Image>().fillAmount, 2);

            Player.Click("GameBar/Pause");
            // Level time must hold the paused value through 3 s of pause. In the 1 s after Resume
            // it must advance by about 1000, within 900 to 1100.
            int pausedAt = LevelScheduler.LevelTime;
            Player.Wait(3f);
            Assert.NotNull(Player.Find("MainCanvas/PauseMenu(Clone)"));
            Assert.Equal(pausedAt, LevelScheduler.LevelTime);
            Player.Click("MainCanvas/PauseMenu(Clone)/Resume");
            Player.Wait(1f);
            Assert.InRange(LevelScheduler.LevelTime - pausedAt, 900, 1100);

            ScoreSystem.Instance.IncreaseScore(60);
            Player.Wait(1f);
            // 60 points fill the score bar to 60/180, a third, and show its first star.
            Assert.Equal(60f / 180f, Player.Find("GameBar/ScoreBar/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 2);
            Assert.NotNull(Player.Find("GameBar/ScoreBar/Star1"));
        }

        [Fact]
        public void CallingACustomerCreatesAnExtraOne_TheScheduleGoesOn_TheButtonFoldsWhenTheWaitingRoomIsFull()
        {
            StartLevel(3);
            Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 1);
            var call = Player.Find("GameBar/CallCustomer/Call").GetComponent<UnityEngine.UI.Button>();
            // A click adds a customer at once without adding level time, since TotalGainedTime
            // stays 0. A second click during the cooldown adds none.
            Player.Click(call.gameObject);
            Assert.Equal(2, CustomerSpawner.Instance.activeCustomers.Count);
            Assert.Equal(0, LevelScheduler.TotalGainedTime);
            Player.Click(call.gameObject); // cooling down
            Assert.Equal(2, CustomerSpawner.Instance.activeCustomers.Count);
            // The scheduled spawn still arrives after 6100. With three customers waiting the
            // button turns non-interactable, and clicking it adds no one.
            Player.WaitUntil(() => LevelScheduler.LevelTime > 6100); // the next scheduled one comes on time
            Assert.Equal(3, CustomerSpawner.Instance.activeCustomers.Count);
            Assert.False(call.interactable); // more than 2 waiting
            Player.Click(call.gameObject);
            Assert.Equal(3, CustomerSpawner.Instance.activeCustomers.Count);
        }

        [Fact]
        public void AHarderDifficultyChosenInThePauseMenuRestartsTheLevelWithAShorterShift()
        {
            StartLevel(1);
            // Level 1 lasts 60000 on Normal and 45000 on Hard. Choosing Hard and confirming
            // restarts the level, so level time is back under 1000, the game is unpaused, and no
            // exception appears in the logs.
            Assert.Equal("Normal", GameDifficulty.Current.name);
            Assert.Equal(60000, Level(1).GetDuration());
            Player.WaitUntil(() => LevelScheduler.LevelTime > 3000);
            Player.Click("GameBar/Pause");
            DifficultyButton[] buttons = Player.Find("MainCanvas/PauseMenu(Clone)/Difficulty").GetComponentsInChildren<DifficultyButton>();
            Assert.Equal(new[] { "Normal", "Hard" }, buttons.Select(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
            Player.Click(buttons[1].gameObject);
            Player.Click("MainCanvas/DialogPopup(Clone)/Button1"); // Yes
            Player.Wait(1f);
            Assert.Equal("Hard", GameDifficulty.Current.name);
            Assert.Equal(45000, Level(1).GetDuration());
            Assert.InRange(LevelScheduler.LevelTime, 0, 1000);
            Assert.False(ALSATO.PauseManager.IsPaused);
            Assert.DoesNotContain(Player.Logs, l => l.Contains("Exception"));
        }

        [Fact]
        public void ALevelWithCallsEndsWhenItsCustomersAreGone_TheTimeLeftGivesABonus()
        {
            int bonuses = 0, timeLeft = 0;
            // Counts time bonus events and keeps the last time left. With 12001 left the expected
            // count is (12001 + 4999) / 5000 = 3, and each bonus adds 10 points, the score's only
            // source here.
            GameEventSystem.Events.giveTimeBonus.AddListener(b => { bonuses++; timeLeft = b.levelDuration - b.levelTime; }, this);
            // Saving a Zeus perk level before the start makes level 3 show the CreateCustomer
            // button.
            PlayerData.SaveInt("ZeusPerkLevel", 1);
            StartLevel(3);
            Assert.NotNull(Player.Find("GameBar/CreateCustomer"));
            Assert.True(Player.WaitUntil(() => Player.Find("MainCanvas/EndOfShiftPopup(Clone)"), 120f));
            Assert.Null(Player.Find("GameBar/CreateCustomer")); // Zeus' button goes once the customers are served
            Assert.InRange(LevelScheduler.LevelTime, 80000, 120000);
            Assert.Equal((timeLeft + 4999) / 5000, bonuses); // one a started 5 s left
            Assert.Equal(10 * bonuses, ScoreSystem.Instance.GetScore());
        }

        /// <summary>
        /// Selects the customer through its own balloon, then clicks the named station under
        /// Location1.
        /// </summary>
        static void Send(Customer customer, string station)
        {
            Player.Click(customer.Character.GetBalloon().gameObject);
            Player.Click("Location1/" + station);
        }

        /// <summary>
        /// True only while the customer waits in AskForStationState with its balloon shown and its
        /// current order names that station. A null order gives null, which never equals the name,
        /// so the check can be polled before an order exists.
        /// </summary>
        static bool AsksForStation(Customer customer, string station) =>
            customer.GetCurrentStateType() == typeof(ALSATO.States.AskForStationState) && customer.Character.HasBalloon() && customer.currentOrder?.station.name == station;

        [Fact]
        public void AWrongStationDeselectsTheCustomer_TwoCustomersAskingForEachOthersStationSwap()
        {
            StartLevel(3);
            Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 1);
            // Waits for the first customer and then for three, so the array follows spawn order.
            Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 3);
            Customer[] c = CustomerSpawner.Instance.activeCustomers.ToArray(); // Bath, Analysis, Massage then Bath
            Player.WaitUntil(() => c[2].Character.HasBalloon());
            // The bathtub is not the station this customer's current order asks for. Sending it
            // there deselects it and leaves it asking for a station.
            Send(c[2], "Bathtub");
            Assert.False(c[2].handUp);
            Assert.True(c[2].GetCurrentStateType() == typeof(ALSATO.States.AskForStationState));

            // The third customer is served at the table and the fourth at the bathtub. After their
            // work each asks for the station the other is holding.
            Send(c[2], "MassageTable");
            Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 4); // Bath then Massage
            Customer d = CustomerSpawner.Instance.activeCustomers.Last();
            Player.WaitUntil(() => d.Character.HasBalloon());
            Send(d, "Bathtub");
            Player.WaitUntil(c[2].IsAskingForService);
            Player.Click("Location1/MassageTable");
            Player.WaitUntil(d.IsAskingForService);
            Player.Click("Location1/Bathtub");
            Assert.True(Player.WaitUntil(() => AsksForStation(c[2], "Bathtub") && AsksForStation(d, "MassageTable")));
            Customer swapped = null;
            GameEventSystem.Events.customerSwap.AddListener(customer => swapped = customer, this);
            // Sending c[2] to the bathtub, which d occupies, swaps them. Each ends at the other's
            // station, and customerSwap is raised with c[2].
            Send(c[2], "Bathtub");
            Player.WaitUntil(() => c[2].IsAskingForService() && d.IsAskingForService());
            Assert.Equal("Bathtub", c[2].currentStation.name);
            Assert.Equal("MassageTable", d.currentStation.name);
            Assert.Same(c[2], swapped);
        }

        // The player queues the table for the next customer while the massage one works: she moves on to the bathtub, the
        // analysis one sits at the table and asks while the hero does that work; its end does not send her on unserved.
        [Fact]
        public void AWorkQueuedAtAStationStartsBeforeItsNextCustomerAsks_HerGameStillOpensWhenServed()
        {
            StartLevel(3);
            Customer massage = null;
            // Polls until a customer whose order is Massage exists and shows its balloon. The
            // analysis customer is looked up once, after that.
            Player.WaitUntil(() => (massage = CustomerSpawner.Instance.activeCustomers.FirstOrDefault(c => c.currentOrder?.service.name == "Massage")) && massage.Character.HasBalloon());
            Customer analysis = CustomerSpawner.Instance.activeCustomers.First(c => c.currentOrder?.service.name == "Analysis");
            Send(massage, "MassageTable");
            Player.WaitUntil(massage.IsAskingForService);
            Player.Click("Location1/MassageTable");
            Player.WaitUntil(() => massage.Character.work);
            // Soap and Towels are picked while the massage work is still running, before the table
            // is clicked again.
            Player.Click("Products/Soap");
            Player.Click("Products/Towels");
            Player.Click("Location1/MassageTable");
            Player.WaitUntil(() => AsksForStation(massage, "Bathtub"));
            Send(massage, "Bathtub");
            Send(analysis, "MassageTable");
            Player.WaitUntil(analysis.IsAskingForService);
            // The analysis customer is asking while the hero still works. Once that work ends, a
            // click on the table must open the chromatography mini-game window within 5 s.
            Assert.True(Hero.Instance.Character.work);
            Player.WaitUntil(() => !Hero.Instance.Character.work);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => Player.Find("MiniGameCanvas/ChromatographyWindow(Clone)"), 5f));
        }
    }
}
