/*
 * Plays challenge levels through the Player driver, which loads scenes, clicks scene paths,
 * advances frames or seconds and polls conditions. It covers chained mini-games, time draining
 * into score, end-popup stars and diamonds, a breaking station, a recurring objective, moles, and
 * keeping challenge objects out of story levels. Tests reach a challenge in one of two ways:
 * PlayFromTheMap clicks from the main menu through the world map, while StartChallenge hands the
 * level asset straight to LevelsManifest. Listeners registered on GameEventSystem with this test
 * as owner are dropped in Dispose, so a lambda capturing one test's locals cannot fire during
 * another test.
 */
using System.Linq;
using ALSATO;
using ALSATO.Challenges;
using ALSATO.LevelScheduling;
using ALSATO.MiniGames;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ChallengeTests : PlayerTest, System.IDisposable
    {
        /// <summary>
        /// Hides the base Dispose with new. The class lists System.IDisposable again, so calls made
        /// through the interface map to this method. Unregistering comes before base.Dispose so
        /// that events raised during teardown no longer reach this test's lambdas.
        /// </summary>
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        /// <summary>
        /// Scene path of the popup instantiated when a challenge ends. Tests poll for it with
        /// Player.Find, which yields nothing until the popup exists.
        /// </summary>
        const string EndPopup = "MainCanvas/EndOfChallengePopup(Clone)";

        /// <summary>
        /// Reads the current diamond balance anew on each access, so an assertion sees the value as
        /// it stands at that moment.
        /// </summary>
        static int Diamonds => Currency.GetAvailableAmount(Currency.eCurrency.diamond);

        // From the main menu to the world map, then the challenge's button and the Play of its popup.
        static void PlayFromTheMap(int challenge)
        {
            // Both keys are written before scene 1 loads, so they are in place when its objects
            // start. Each half-second wait gives the window just opened time to appear before the
            // next click looks for its path.
            PlayerPrefs.SetInt("LDSkipShop", 1);
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            Player.LoadScene(1);
            Player.Wait(0.5f);
            Player.Click("MainMenuWindow(Clone)/Play");
            Player.Wait(0.5f);
            // Paths are built from the number; for example, challenge 1 gives the map button
            // "Challenge1" and the popup "Level Challenge1 popup".
            Player.Click("Challenge" + challenge);
            Player.Wait(0.5f);
            Player.Click("Level Challenge" + challenge + " popup/PlayOnly/Play");
            Player.Wait(0.5f);
        }

        // Starts a challenge as the world map's Play button does, from the main scene.
        static void StartChallenge(int challenge)
        {
            // Unlike PlayFromTheMap, this does not set the intro key or go through any menu. One
            // frame after the load lets the scene start, and one frame after StartLevel lets the
            // level begin.
            PlayerPrefs.SetInt("LDSkipShop", 1);
            Player.LoadScene(1);
            Player.Frame();
            // The level asset is loaded by name; for example, 2 gives "Levels/Challenge2".
            LevelsManifest.StartLevel(Resources.Load<Level>("Levels/Challenge" + challenge));
            Player.Frame();
        }

        /// <summary>
        /// Polls until some MiniGameWindow exists and is not the previous one. Passing the last
        /// window makes the caller wait for the next game rather than get back the one it just
        /// finished while that one is still active. With the default null, any window matches.
        /// </summary>
        static MiniGameWindow NextMiniGame(MiniGameWindow previous = null)
        {
            Player.WaitUntil(() => Object.FindObjectOfType<MiniGameWindow>() && Object.FindObjectOfType<MiniGameWindow>() != previous);
            return Object.FindObjectOfType<MiniGameWindow>();
        }

        [Fact]
        public void AChallengeOpensFromItsMapButton_RandomMiniGamesFollowEachOther_UnderTheChallengeLook()
        {
            PlayFromTheMap(1);
            Assert.Equal("Challenge1", LevelScheduler.Instance.CurrentLevel.name);
            var games = new System.Collections.Generic.List<string>();
            MiniGameWindow window = null;
            // Four mini-games are played in a row. The static FinishMiniGame ends whichever game
            // is current.
            for (int i = 0; i < 4; i++)
            {
                window = NextMiniGame(window);
                games.Add(window.GetOwner().name);
                Assert.True(window.GetOwner().isChallenge);
                MiniGameWindow.FinishMiniGame();
            }
            Assert.True(Player.Find("GameBar/ChallengeBackground") && !Player.Find("GameBar/StoryBackground"));
            Assert.True(Player.Find("Challenges/MiniGames").GetComponent<SpriteRenderer>().enabled);
            // Zip pairs each game with the next one; for example, [A,B,A,C] gives (A,B), (B,A) and
            // (A,C), and every pair must differ.
            Assert.True(games.Zip(games.Skip(1), (a, b) => a != b).All(x => x)); // never the same twice in a row
            // A game may come back later, but at least two different games must appear among the
            // four.
            Assert.True(games.Distinct().Count() > 1);
        }

        [Fact]
        public void TheTimeLeftOfAChallengeMiniGameDrainsIntoTheScore_TheLevelClockRunsMeanwhile()
        {
            StartChallenge(1);
            MiniGameWindow window = NextMiniGame();
            // Waiting one second first ensures the clock is already running when sampled. Six
            // seconds later it must have grown by 6000 ± 100, so LevelTime counts in milliseconds.
            Player.Wait(1f);
            int clock = LevelScheduler.LevelTime;
            Player.Wait(6f);
            Assert.InRange(LevelScheduler.LevelTime - clock, 5900, 6100);
            MiniGameWindow.FinishMiniGame();
            // FinalScore is read right after finishing and must be between 1 and 3 hearts.
            int hearts = window.GetOwner().FinalScore;
            Assert.InRange(hearts, 1, 3);
            Player.Frame();
            // One frame later the time left is positive but below 30000 while the score is still
            // 0. The remaining time drains over several frames rather than being added at once.
            Assert.InRange(window.GetTimeLeft(), 1, 29999); // draining
            Assert.Equal(0, ScoreSystem.Instance.GetScore());
            Player.WaitUntil(() => !window.gameObject.activeInHierarchy);
            Assert.True(window.GetTimeLeft() <= 0);
            // Once the window deactivates, the drain is complete; for example, 3 hearts give 150
            // points.
            Assert.Equal(hearts * 50, ScoreSystem.Instance.GetScore()); // challengeScoreFactor 50 a heart
        }

        // Wins the next mini-games at once: 3 hearts, 150 points each.
        static void WinMiniGames(int count)
        {
            MiniGameWindow window = null;
            for (int i = 0; i < count; i++)
            {
                // Waiting for the window to deactivate lets its drain and scoring finish before
                // the next game is awaited.
                window = NextMiniGame(window);
                MiniGameWindow.FinishMiniGame();
                Player.WaitUntil(() => !window.gameObject.activeInHierarchy);
            }
        }

        [Fact]
        public void TheEndPopupShowsTheStars_GivesADiamondPerNewStarOnly_TheMapShowsTheResult()
        {
            PlayFromTheMap(1);
            // Two wins give 150 + 150 = 300. The challenge then ends by itself, so the popup may
            // take up to 70 seconds to appear.
            WinMiniGames(2); // the third one stays in its tutorial until the end
            Assert.True(Player.WaitUntil(() => Player.Find(EndPopup), 70f));
            // The extra two seconds let the popup fill in its score and stars before they are
            // read.
            Player.Wait(2f);
            Assert.Equal("300", Player.Find(EndPopup + "/Score").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Player.Find(EndPopup + "/Star2") && !Player.Find(EndPopup + "/Star3"));
            // Two stars earned for the first time give two diamonds.
            Assert.Equal(2, Diamonds);
            Player.Click(EndPopup + "/Continue");
            Player.Wait(4f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Assert.True(Player.Find("Challenge1/Unlocked/Star2") && !Player.Find("Challenge1/Unlocked/Star3"));

            Player.Click("Challenge1");
            Player.Wait(0.5f);
            Player.Click("Level Challenge1 popup/PlayOnly/Play");
            // The replay earns three stars. Only the third is new, so diamonds go from 2 to 3.
            WinMiniGames(3);
            Assert.True(Player.WaitUntil(() => Player.Find(EndPopup), 70f));
            Player.Wait(2f);
            Assert.NotNull(Player.Find(EndPopup + "/Star3"));
            Assert.Equal(3, Diamonds); // one more, for the third star only
        }

        [Fact]
        public void TheStationBreaks_ItsCustomerSeesTheBrokenSpriteAndIsNotServed_TheHeroRepairsItFromItsBalloon()
        {
            StartChallenge(2);
            bool broken = false, fixedAgain = false;
            // These flags are set from event listeners that Dispose removes.
            GameEventSystem.Events.stationBreak.AddListener(() => broken = true, this);
            GameEventSystem.Events.stationFixed.AddListener(() => fixedAgain = true, this);
            Station table = Player.Find("Location1/MassageTable").GetComponent<Station>(), bath = Player.Find("Location1/Bathtub").GetComponent<Station>();
            // Waits for exactly one active customer that shows a balloon. Clicking that balloon
            // and then the table sends this customer to the massage table.
            Assert.True(Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 1 && CustomerSpawner.Instance.activeCustomers[0].Character.HasBalloon()));
            Customer customer = CustomerSpawner.Instance.activeCustomers[0];
            Player.Click(customer.Character.GetBalloon().gameObject);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(customer.IsAskingForService));
            // The break must happen within 30 seconds, while the customer is still asking for
            // service.
            Assert.True(Player.WaitUntil(() => broken, 30f));
            Assert.False(table.IsFree()); // it gives a massage, an unavailable service
            Assert.True(bath.IsFree() || bath.GetOccupant());
            UnityEngine.UI.Image icon = customer.Character.GetBalloon().transform.Find("Icon").GetComponent<UnityEngine.UI.Image>();
            Assert.Equal("service_broken", icon.sprite.name);
            Player.Click("Location1/MassageTable");
            // Clicking the broken table leaves the hero in IdleState.
            Assert.Equal("IdleState", Hero.Instance.GetCurrentStateType().Name); // not sent to the broken table
            Player.Wait(0.5f);
            // The repair balloon is located as the one within 0.1 units of a point 1.5 units above
            // the BrokenStation object. Single fails if none or several are there.
            Vector3 above = Player.Find("Challenges/BrokenStation").transform.position + Vector3.up * 1.5f;
            ObjectiveBallon balloon = Object.FindObjectsOfType<ObjectiveBallon>().Single(b => Vector2.Distance(b.transform.position, above) < 0.1f);
            // The tap lands 35 screen pixels above the repair balloon's centre.
            Player.Tap((Vector2)Camera.main.WorldToScreenPoint(balloon.transform.position) + new Vector2(0, 35)); // above the customer's balloon
            Assert.True(Player.WaitUntil(() => fixedAgain, 10f));
            Assert.Same(customer, table.GetOccupant());
            // A destroyed Unity object converts to false, so this asserts the repair balloon is
            // gone.
            Assert.False(balloon);
            Assert.Equal("service_massage", icon.sprite.name);
            // With the table repaired and the customer still on it, clicking the table again
            // serves it.
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => !customer.IsAskingForService()));
        }

        [Fact]
        public void TheRecurringChallengeScoresEachOccurrence_ThenEnds()
        {
            int occurrences = 0;
            // Only objectiveProgress events for a RecuringChallenge are counted. The listener is
            // registered before the level starts so that no early occurrence is missed.
            GameEventSystem.Events.objectiveProgress.AddListener(o => occurrences += o is RecuringChallenge ? 1 : 0, this);
            StartChallenge(2);
            // The challenge must reach four occurrences within 70 seconds and then report
            // IsFinished.
            Assert.True(Player.WaitUntil(() => occurrences == 4, 70f));
            Assert.True(Player.Find("Challenges/BrokenStation").GetComponent<RecuringChallenge>().IsFinished);
        }

        [Fact]
        public void MolesPopUp_EachOneWhackedScores_AllHideAtTheEnd()
        {
            StartChallenge(3);
            Mole[] moles = Player.Find("Challenges/WhackAMole").GetComponentsInChildren<Mole>();
            // After one second of level time, exactly two moles are up.
            Player.WaitUntil(() => LevelScheduler.LevelTime > 1000);
            Assert.Equal(2, moles.Count(m => !m.IsHidden()));
            Mole mole = moles.First(m => !m.IsHidden());
            Player.Click(mole.gameObject);
            // The same appearance is clicked twice, and the score afterwards must be 20.
            Player.Click(mole.gameObject); // once an appearance
            Assert.Equal(20, ScoreSystem.Instance.GetScore());
            Assert.True(Player.WaitUntil(() => Player.Find(EndPopup), 60f));
            // Every mole must be hidden by the time the end popup shows.
            Assert.True(moles.All(m => m.IsHidden()));
        }

        [Fact]
        public void ChallengesStayOutOfTheStoryLevels_EachChallengeKeepsOnlyItsOwn()
        {
            // Story level 1 loads none of the three challenge groups, but its station is present.
            // Challenge 3 then brings in only its own group.
            StartLevel(1);
            Player.Wait(1f);
            Assert.Null(Player.Find("Challenges/MiniGames"));
            Assert.Null(Player.Find("Challenges/BrokenStation"));
            Assert.Null(Player.Find("Challenges/WhackAMole"));
            Assert.NotNull(Player.Find("Location1/MassageTable"));
            StartChallenge(3);
            Player.Wait(1f);
            Assert.Null(Player.Find("Challenges/MiniGames"));
            Assert.NotNull(Player.Find("Challenges/WhackAMole"));
        }
    }
}
