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
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        static Level Level(int number) => Resources.Load<Level>("Levels/Level" + number);

        // Starts a level as the world map's Play button does, from the main scene.
        static void StartLevel(int number)
        {
            Player.LoadScene(1);
            Player.Frame();
            LevelsManifest.StartLevel(Level(number));
            Player.Frame();
        }

        const string Balloon = "Location1/BalloonManager/StationBalloon/StationBalloon(Clone)";
        const string ServiceBalloon = "Location1/BalloonManager/ServiceBalloon/ServiceBalloon(Clone)";

        static Customer OnlyCustomer() => CustomerSpawner.Instance.activeCustomers.Single();

        [Fact]
        public void StepsRun_ShiftStarts_CustomersComeOnSchedule()
        {
            var events = new System.Collections.Generic.List<string>();
            GameEventSystem.Events.levelLoaded.AddListener(l => events.Add("loaded " + l.name), this);
            GameEventSystem.Events.levelReady.AddListener(l => events.Add("ready"), this);
            GameEventSystem.Events.startOfShift.AddListener(l => events.Add("shift"), this);
            GameEventSystem.Events.customerSpawned.AddListener(c => events.Add("customer at " + LevelScheduler.LevelTime / 1000), this);
            StartLevel(1);
            Player.Wait(1f);
            Assert.Equal("Location1", SceneManager.GetActiveScene().name);
            Assert.True(LevelScheduler.Instance.IsInGamePlay());
            Player.WaitUntil(() => LevelScheduler.LevelTime >= 10000);
            Assert.Equal(new[] { "loaded Level1", "ready", "shift", "customer at 2", "customer at 9" }, events);
            Assert.Equal(2, CustomerSpawner.Instance.activeCustomers.Count);
        }

        [Fact]
        public void SelectedCustomerIsSentToAStation_TheHeroServesIt_ItPaysAtTheTill()
        {
            StartLevel(1);
            Player.WaitUntil(() => Player.Find(Balloon));
            Customer customer = OnlyCustomer();
            Player.Click(Balloon);
            Assert.True(customer.handUp);
            Player.Click("Location1/MassageTable");
            Assert.Same(customer, Player.Find("Location1/MassageTable").GetComponent<Station>().GetOccupant());
            Assert.Equal(10, ScoreSystem.Instance.GetScore()); // a quick assign
            Player.WaitUntil(customer.IsAskingForService);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => customer.GetCurrentStateType() == typeof(ALSATO.States.AskForCheckoutState)));
            Assert.Equal(5, customer.mood.GetCurrentMood()); // a quick service and the work
            Player.Click("Location1/Till");
            Assert.True(Player.WaitUntil(() => !customer));
            Assert.Equal(60, ScoreSystem.Instance.GetScore()); // a heart each
        }
    }
}
