/*
 * Plays level objectives through the Player helper and checks their finished and success flags,
 * gauges, score, balloons, cards and cinematics. Most tests start a level, wait for an objective
 * or its balloon to ask, act by clicking, and then wait on IsFinished and IsSuccessfull. Some
 * tests change a loaded prefab or component before StartLevel, so the level uses the changed
 * template. Counters hooked to GameEventSystem events record mistakes, shift starts, story starts
 * and ends, and tutorial hints.
 */
using System.Linq;
using ALSATO;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts its own level and finds objectives through scene paths or FindObjectOfType.
    /// </summary>
    public class ObjectiveTests : PlayerTest
    {
        // Starts a level as the world map's Play button does, from the main scene.
        const string PushBalloon = "Location1/BalloonManager/ObjectiveBalloon/ObjectiveBalloon(Clone)";

        /// <summary>
        /// Prefix for the objective cards in the game bar. Tests append "Card1" or "Card2".
        /// </summary>
        const string Cards = "GameBar/Objectives/";

        [Fact]
        public void PushObjective_AsksAfterTheShiftStarts_AClickSendsTheHero_TheCrateMoves_TheScoreRises()
        {
            StartLevel(2);
            // The balloon must appear within 20 s of the level starting.
            Assert.True(Player.WaitUntil(() => Player.Find(PushBalloon), 20f));
            var push = Object.FindObjectOfType<PushObjective>();
            Transform crate = Player.Find("Objectives/Crate").transform;
            float startX = crate.position.x;
            // The crate's x and the score are recorded before the click, so both changes can be
            // measured.
            int score = AutoSingleton<ScoreSystem>.Instance.GetScore();

            GameObject balloon = Player.Find(PushBalloon);
            Player.Click(balloon);

            // The hero walks and pushes without a jump, on the floor's depth; the crate grows while pushed, its
            // shadow follows it along the floor.
            Transform hero = Hero.Instance.transform, shadow = Player.Find("Objectives/CrateShadow").transform;
            Vector3 last = hero.position;
            float grown = 1f;
            // The loop is capped at 600 frames and ends early once the push finishes.
            for (int frame = 0; frame < 600 && !push.IsFinished; frame++)
            {
                Player.Frame();
                // A step under 0.5 units per frame rules out a jump. The hero's z must equal the
                // floor projection's z to three decimals.
                Assert.True((hero.position - last).magnitude < 0.5f);
                Assert.Equal(PlaneProj.Instance.ScreenToWorld(hero.position).z, hero.position.z, 3);
                Assert.InRange(shadow.position.x - crate.position.x, -0.1f, 0.1f);
                // The shadow stays within 0.1 of the crate's x, and its y and z stay fixed at -2.7
                // and 1.
                Assert.Equal(new Vector2(-2.7f, 1), new Vector2(shadow.position.y, shadow.position.z));
                grown = Mathf.Max(grown, crate.localScale.x);
                last = hero.position;
            }
            Assert.True(push.IsFinished);
            // The crate's scale peaks at 1.1 during the push and returns to one.
            Assert.Equal(1.1f, grown, 3);
            Assert.Equal(Vector3.one, crate.localScale);
            Assert.True(push.IsSuccessfull);
            Assert.False(balloon && balloon.activeInHierarchy);
            // The crate ends more than 1.5 units left of its start.
            Assert.True(crate.position.x < startX - 1.5f);
            Assert.Equal(score + push.scoreForObjective, AutoSingleton<ScoreSystem>.Instance.GetScore());
            // The gauge shows full and its Success mark is active.
            Assert.Equal(1f, push.gauge.transform.Find("Fill").GetComponent<UnityEngine.UI.Image>().fillAmount);
            Assert.True(push.gauge.transform.Find("Success").gameObject.activeSelf);
            Assert.Equal("Push the crate out of the way.", push.gauge.transform.Find("Description/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void PushObjective_LeftUndone_FailsAtTheEndOfTheShift()
        {
            StartLevel(2);
            Assert.True(Player.WaitUntil(() => Player.Find(PushBalloon), 20f));
            var push = Object.FindObjectOfType<PushObjective>();
            Assert.True(push.gauge.gameObject.activeInHierarchy);

            // Left alone, the objective must finish within 100 s, with its Failure mark shown.
            Assert.True(Player.WaitUntil(() => push.IsFinished, 100f));
            Assert.False(push.IsSuccessfull);
            Assert.True(push.gauge.transform.Find("Failure").gameObject.activeSelf);
        }
        [Fact]
        public void PushObjective_WithASchedule_EachPushGoesOnFromWhereTheLastLeftTheCrate()
        {
            var template = Resources.Load<GameObject>("Scenes/Location1/Objectives").transform.Find("PushCrate").GetComponent<PushObjective>();
            // The prefab template is changed before the level loads: two appearances, and a second
            // destination 4 units further left.
            template.appearances.appearanceCount = 2;
            template.destinationPoint.points.Add(new AnchorPoint { ScreenOffset = new Vector2(-4, 0) });
            StartLevel(2);
            var push = Object.FindObjectOfType<PushObjective>();
            Transform crate = Player.Find("Objectives/Crate").transform;
            Vector3 crateStart = crate.position;
            Vector2 heroPointStart = push.heroPoints[0].ScreenOffset, balloonPointStart = push.balloonPoint[0].ScreenOffset;
            // The objective is asking when an ObjectiveBallon sits within 0.01 of the first
            // balloon point in x and y.
            bool Asks() => Object.FindObjectsOfType<ObjectiveBallon>().Any(b => ((Vector2)(b.transform.position - push.balloonPoint[0].WorldPosition)).magnitude < 0.01f);
            for (int pushes = 1; pushes <= 2; pushes++)
            {
                Assert.True(Player.WaitUntil(Asks, 100f));
                Player.Click("Objectives/PushCrate");
                // Each push fills half the gauge: 0.5 after the first push, 1 after the second.
                Assert.True(Player.WaitUntil(() => push.gauge.transform.Find("Fill").GetComponent<UnityEngine.UI.Image>().fillAmount == pushes / 2f, 20f));
            }
            Assert.True(push.IsFinished);
            // The hero's and balloon's anchors went along with the crate through both pushes.
            Vector2 moved = crate.position - crateStart;
            // Two pushes move the crate more than 3.5 units left.
            Assert.True(moved.x < -3.5f);
            Assert.Equal(heroPointStart + moved, push.heroPoints[0].ScreenOffset);
            Assert.Equal(balloonPointStart + moved, push.balloonPoint[0].ScreenOffset);
        }

            [Fact]
        public void BringObject_WithoutTheTowelIsAMistake_WithItTheGuestIsServed()
        {
            StartLevel(2);
            var bring = Player.Find("Objectives/Level2/Guest").GetComponent<BringObjectObjective>();
            Assert.True(Player.WaitUntil(() => Player.Find("Location1/BalloonManager/ServiceBalloon/ServiceBalloon(Clone)"), 5f));
            Animator balloon = Player.Find("Location1/BalloonManager/ServiceBalloon/ServiceBalloon(Clone)").GetComponent<Animator>();
            int mistakes = 0;
            // This listener is added without an owner and counts every hero mistake.
            GameEventSystem.Events.heroMistake.AddListener(c => mistakes++);

            Player.Click("Objectives/Level2/Guest");
            // Clicking the guest empty-handed counts as one mistake, and the balloon plays its
            // Mistake state.
            Assert.True(Player.WaitUntil(() => mistakes == 1, 10f));
            Assert.True(balloon.GetCurrentAnimatorStateInfo(0).IsName("Mistake"));
            Assert.False(bring.IsFinished);

            Player.Click("Products/Towels");
            // Clicking the towels puts the first requested product into the hero's inventory.
            Assert.True(Player.WaitUntil(() => Hero.Instance.Inventory.Contains(bring.products[0].product), 10f));
            Player.Click("Objectives/Level2/Guest");

            Assert.True(Player.WaitUntil(() => bring.IsFinished, 10f));
            Assert.True(bring.IsSuccessfull);
            // Serving hands the towel over, so it leaves the inventory.
            Assert.False(Hero.Instance.Inventory.Contains(bring.products[0].product));
        }

        [Fact]
        public void BringObject_AProductWithoutATellStory_IsFollowedByTheNextRequest()
        {
            var guest = Resources.Load<GameObject>("Scenes/Location1/Objectives").transform.Find("Level2/Guest").GetComponent<BringObjectObjective>();
            // The template lists the same product twice, so the guest asks for a second delivery
            // after the first.
            guest.products = new[] { guest.products[0], guest.products[0] };
            StartLevel(2);
            var bring = Player.Find("Objectives/Level2/Guest").GetComponent<BringObjectObjective>();
            for (int delivery = 0; delivery < 2; delivery++)
            {
                Assert.True(Player.WaitUntil(() => Player.Find("Location1/BalloonManager/ServiceBalloon/ServiceBalloon(Clone)"), 5f));
                Player.Click("Products/Towels");
                Assert.True(Player.WaitUntil(() => Hero.Instance.Inventory.Contains(bring.products[0].product), 10f));
                Player.Click("Objectives/Level2/Guest");
                // A delivery is done once the towel has left the inventory.
                Assert.True(Player.WaitUntil(() => !Hero.Instance.Inventory.Contains(bring.products[0].product), 10f));
            }
            Assert.True(Player.WaitUntil(() => bring.IsFinished, 10f));
            Assert.True(bring.IsSuccessfull);
        }

        [Fact]
        public void Search_ItsBalloonSendsTheHero_TheWorkGaugeFills_TheObjectiveSucceeds()
        {
            StartLevel(2);
            var search = Object.FindObjectOfType<SearchObjective>();
            // The objective has exactly one balloon before it is clicked.
            Assert.True(Player.WaitUntil(() => search.balloons.Count == 1, 10f));

            Player.Click(search.balloons[0].gameObject);

            // A work gauge appears while the hero searches and is removed once the search
            // succeeds.
            Assert.True(Player.WaitUntil(() => Object.FindObjectOfType<WorkGauge_UI>(), 10f));
            Assert.True(Player.WaitUntil(() => search.IsFinished, 10f));
            Assert.True(search.IsSuccessfull);
            Assert.Null(Object.FindObjectOfType<WorkGauge_UI>());
        }

        [Fact]
        public void StayAlert_TheWandererRunsAwayUnlessClicked()
        {
            StartLevel(2);
            var stayAlert = Object.FindObjectOfType<StayAlertObjective>();
            const string Wanderer = "Objectives/Level2/Wanderer/Character";
            Assert.True(Player.WaitUntil(() => Player.Find(Wanderer), 5f));
            float startX = Player.Find(Wanderer).transform.position.x;
            // The wanderer must move more than 0.5 units right before it is clicked.
            Assert.True(Player.WaitUntil(() => Player.Find(Wanderer).transform.position.x > startX + 0.5f, 10f));

            Player.Click(Wanderer + "/Hitbox");
            Player.Wait(0.2f);
            // Shortly after the click, the sprite's emission is above zero.
            Assert.True(EffectsTests.Emission(Player.Find(Wanderer).GetComponent<SpriteRenderer>()) > 0f); // its highlight blinks

            Assert.True(Player.WaitUntil(() => stayAlert.IsFinished, 20f));
            Assert.True(stayAlert.IsSuccessfull);
        }

        [Fact]
        public void StayAlert_LeftAlone_TheWandererEscapesAndTheObjectiveFails()
        {
            StartLevel(2);
            var stayAlert = Object.FindObjectOfType<StayAlertObjective>();

            Assert.True(Player.WaitUntil(() => stayAlert.IsFinished, 20f));
            Assert.False(stayAlert.IsSuccessfull);
            // When the objective fails, the wanderer's character is removed.
            Assert.Null(Player.Find("Objectives/Level2/Wanderer/Character"));
        }

        [Fact]
        public void Cards_ShowTheFirstObjectives_AndTheDoneOneShowsCompleted()
        {
            StartLevel(2);
            var bring = Player.Find("Objectives/Level2/Guest").GetComponent<BringObjectObjective>();
            // The "?." lets the wait poll before the card exists.
            Assert.True(Player.WaitUntil(() => Player.Find(Cards + "Card1/Text")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Bring a towel to the guest.", 5f));
            Assert.Equal("Don't let the wanderer slip away.", Player.Find(Cards + "Card2/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            // The card closes after its time on screen, sending its particle to the objective.
            Assert.True(Player.WaitUntil(() => Player.Find(Cards + "Card1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Closed"), 8f));

            Player.Click("Products/Towels");
            Assert.True(Player.WaitUntil(() => Hero.Instance.Inventory.Contains(bring.products[0].product), 10f));
            Player.Click("Objectives/Level2/Guest");
            Assert.True(Player.WaitUntil(() => bring.IsFinished, 10f));
            // One frame lets the card's animator enter the Completed state.
            Player.Frame();

            Assert.True(Player.Find(Cards + "Card1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Completed"));
            // Only the done objective's card shows Completed.
            Assert.False(Player.Find(Cards + "Card2").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Completed"));
        }

        [Fact]
        public void Stars_AreBlockedUntilTheObjectivesAreDone()
        {
            StartLevel(2);
            var search = Object.FindObjectOfType<SearchObjective>();
            Assert.True(Player.WaitUntil(() => search.balloons.Count == 1, 10f));
            Player.Click(search.balloons[0].gameObject);
            Assert.True(Player.WaitUntil(() => search.IsFinished, 10f));
            AutoSingleton<ScoreSystem>.Instance.IncreaseScore(300);
            AutoSingleton<ScoreSystem>.Instance.DecreaseScore(50);
            // The score is pinned at exactly 300 before the shift ends.
            Assert.Equal(300, AutoSingleton<ScoreSystem>.Instance.GetScore());

            // The star count is read only after the scheduler stops, at the end of the shift.
            Assert.True(Player.WaitUntil(() => Singleton<LevelScheduler>.Instance.Stopped, 100f));

            // 300 points, but the second objective left undone holds the score at the second star.
            Assert.Equal(2, AutoSingleton<ScoreSystem>.Instance.GetStarsReached());
        }
            /// <summary>
            /// Path of the visitor's storyteller, shared by the story and composite tests.
            /// </summary>
            const string Storyteller = "Objectives/Level2/Visitor/Storyteller";

        [Fact]
        public void TellStory_AClickWhileItAsks_SendsTheHero_AndTheStoryCinematicPlays()
        {
            StartLevel(2);
            int started = 0, finished = 0;
            GameEventSystem.Events.tellStoryStarted.AddListener(() => started++);
            GameEventSystem.Events.tellStoryFinished.AddListener(() => finished++);
            Assert.True(Player.WaitUntil(() => Player.Find(Storyteller), 5f));
            var story = Player.Find(Storyteller).GetComponent<TellStoryObjective>();
            // The story does not ask at once, so the test waits 1.5 s before clicking.
            Player.Wait(1.5f);
            // Another objective's click leaves the story's request open.
            Player.Click(Object.FindObjectOfType<SearchObjective>().balloons[0].gameObject);

            Player.Click(Storyteller);

            Assert.True(Player.WaitUntil(() => started == 1, 10f));
            // The storyteller's own PlayableDirector is playing the story.
            Assert.Equal(UnityEngine.Playables.PlayState.Playing, Player.Find(Storyteller).GetComponent<UnityEngine.Playables.PlayableDirector>().state);
            var hud = Player.Find("GameBar").GetComponent<CanvasGroup>();
            Player.Wait(1f);
            // During the story the HUD is hidden, and the objective cards block no raycasts.
            Assert.Equal(0f, hud.alpha);
            Assert.False(Player.Find("GameBar/Objectives").GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.Equal("Last night I saw a man climb over the garden wall...", Player.Find("MainCanvas/Subtitles/Window/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            Player.Wait(3f);
            // The subtitle moves to its second line within 3 s.
            Assert.Equal("...and he dropped something shiny in the grass.", Player.Find("MainCanvas/Subtitles/Window/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Player.WaitUntil(() => finished == 1, 10f));
            // Once the story ends, the subtitle window is gone, and the HUD is back at full alpha
            // a second later.
            Assert.Null(Player.Find("MainCanvas/Subtitles/Window"));
            Player.Wait(1f);
            Assert.Equal(1f, hud.alpha);
            Assert.True(story.IsFinished);
            Assert.True(story.IsSuccessfull);

            // A story asked for by its index starts again.
            GameEventSystem.Events.requestTellStory.Invoke(0);
            Player.Wait(1.5f);
            Assert.True(story.pointable.enabled);
        }

        [Fact]
        public void Composite_PlaysItsMembersInTurn_AndSucceedsWithTheLast()
        {
            StartLevel(2);
            var composite = Object.FindObjectOfType<CompositeObjective>();
            Assert.True(Player.WaitUntil(() => Player.Find(Storyteller), 5f));
            // The drawer does not exist until the story member is done.
            Assert.Null(Player.Find("Objectives/Level2/Visitor/Drawer"));
            Player.Wait(1.5f);
            Player.Click(Storyteller);
            Assert.True(Player.WaitUntil(() => Player.Find("Objectives/Level2/Visitor/Drawer"), 10f));
            var drawer = Player.Find("Objectives/Level2/Visitor/Drawer").GetComponent<SearchObjective>();
            Assert.True(Player.WaitUntil(() => drawer.balloons.Count == 1, 5f));
            // The score is taken just before the last member, so the rise can be measured.
            int score = AutoSingleton<ScoreSystem>.Instance.GetScore();

            Player.Click(drawer.balloons[0].gameObject);

            Assert.True(Player.WaitUntil(() => composite.IsFinished, 10f));
            Assert.True(composite.IsSuccessfull);
            // Finishing the last member raises the score by exactly the composite's
            // scoreForObjective.
            Assert.Equal(score + composite.scoreForObjective, AutoSingleton<ScoreSystem>.Instance.GetScore());
        }
            /// <summary>
            /// Path of the tutorial question balloon used by the level 1 tests.
            /// </summary>
            const string TutorialBalloon = "Location1/BalloonManager/TutorialBalloon/TutorialBalloon(Clone)";

        [Fact]
        public void TutorialBalloon_InTheIntro_YesPlaysTheTutorial()
        {
            StartLevel(1);
            Assert.True(Player.WaitUntil(() => Player.Find(TutorialBalloon), 5f));
            Assert.Equal("Do you want to see how to serve a customer?", Player.Find(TutorialBalloon + "/Background/Text").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Tapping the Yes button's screen point starts the Tutorial cinematic and removes the
            // balloon.
            Player.Tap(Player.ScreenPoint(Player.Find(TutorialBalloon + "/Yes")));

            Assert.Equal("Tutorial", CineDirectorController.Instance.Director.playableAsset.name);
            Assert.Equal(UnityEngine.Playables.PlayState.Playing, CineDirectorController.Instance.Director.state);
            Assert.Null(Player.Find(TutorialBalloon));
        }

        [Fact]
        public void TutorialBalloon_NoSkipsTheTutorial_AndTheShiftStartsAfterTheIntro()
        {
            StartLevel(1);
            int shifts = 0;
            // This listener counts shift starts, so the test can check exactly one follows the
            // intro.
            GameEventSystem.Events.startOfShift.AddListener(l => shifts++);
            Assert.True(Player.WaitUntil(() => Player.Find(TutorialBalloon), 5f));

            Player.Click(TutorialBalloon + "/No");

            Assert.Null(Player.Find(TutorialBalloon));
            // Answering No keeps the Intro cinematic playing, and one shift starts within 5 s.
            Assert.Equal("Intro", CineDirectorController.Instance.Director.playableAsset.name);
            Assert.True(Player.WaitUntil(() => shifts == 1, 5f));
        }

        [Fact]
        public void TutorialHint_PointsAtTheBell_AndAClickOnTheBellClosesIt()
        {
            StartLevel(1);
            TutorialGameButton requested = null;
            // The cast is null unless the requested button is a TutorialGameButton.
            GameEventSystem.Events.tutorialHintRequested.AddListener(b => requested = b as TutorialGameButton);
            int closed = 0;
            GameEventSystem.Events.tutorialBalloonClosed.AddListener(() => closed++);
            Assert.True(Player.WaitUntil(() => Player.Find(TutorialBalloon), 5f));
            Player.Click(TutorialBalloon + "/Yes");
            const string Hint = "Location1/BalloonManager/TutorialHintBalloon/TutorialHintBalloon(Clone)";
            Assert.True(Player.WaitUntil(() => requested, 5f));
            Assert.Equal("Bell", requested.name);
            Assert.Equal("Tap the bell.", Player.Find(Hint + "/Background/Text").GetComponent<TMPro.TextMeshProUGUI>().text);

            // The hint's removal and the closed event are both checked right after the click, with
            // no wait.
            Player.Click("Objectives/Level1/Bell");

            Assert.Null(Player.Find(Hint));
            Assert.Equal(1, closed);
        }
    }
}
