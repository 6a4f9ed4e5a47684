/*
 * Checks the meta game around the world map. This covers artefacts won from stars and
 * achievements, and the temple where 10 artefacts draw a god perk. It also covers the ring of god
 * symbols that turns by button or drag, the perk popup, and what perk levels change in the next
 * level. State is held by MetaGameSystem.Instance and saved per profile through PlayerData under
 * keys such as HermesPerkLevel, so tests set levels on the perks or in saved data before a scene
 * loads. OpenWorldMap and OpenTemple load scene 1 and then the map or the temple, and the last
 * test drives the same state through CheatManager.
 */
using System.Linq;
using ALSATO;
using ELRENOR;
using RJ1.MetaGame;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MetaTests : PlayerTest, System.IDisposable
    {
        static readonly string[] achievements = { "LevelsWon", "FirstPerk", "TempleVisits" };

        /// <summary>
        /// Removes the listeners owned by MetaGameSystem.Instance before the base teardown, so
        /// those added during a test do not stay on the shared events.
        /// </summary>
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(MetaGameSystem.Instance);
            base.Dispose();
        }

        static EventHolder Events => GameEventSystem.Events;

        static MetaGameSystem Meta => MetaGameSystem.Instance;

        static string Text(string path) => Player.Find(path).GetComponent<TextMeshProUGUI>().text;

        static bool Interactable(string path) => Player.Find(path).GetComponent<Button>().interactable;

        static void OpenWorldMap()
        {
            Player.LoadScene(1);
            Player.Frame();
            LevelsManifest.LoadWorldMap();
            Player.Wait(0.5f);
        }

        static void OpenTemple(int artefacts)
        {
            OpenWorldMap();
            // The count is set after the map is shown and before the click, so the temple reads it
            // as it opens.
            Meta.ArtefactCount = artefacts;
            Player.Click("MetaCanvas/Temple");
            Player.Wait(1f);
            Assert.Equal("Temple", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TempleDrawSpendsTenArtefactsOnAPerkShownInItsPopup_TooFewLeaveTheButtonOff_BackReturnsToTheMap()
        {
            // 12 artefacts cover the price of 10, so Activate starts interactable. One draw leaves
            // 2, gives Hermes level 1 saved under HermesPerkLevel, and keeps the button off
            // because 2 is below the price.
            OpenTemple(12);
            Assert.Equal("12", Text("Temple/Canvas/Counter/Count"));
            Assert.Equal("10", Text("Temple/Canvas/Activate/Price"));
            Assert.True(Interactable("Temple/Canvas/Activate"));

            Player.Click("Temple/Canvas/Activate");
            Assert.False(Interactable("Temple/Canvas/Activate"));
            Assert.True(Player.WaitUntil(() => Player.Find("PerkPopup(Clone)") != null, 15f));
            Assert.Equal(1, Meta.HermesPerk.Level);
            Assert.Equal(1, PlayerData.LoadInt("HermesPerkLevel", 0));
            Assert.Equal(2, Meta.ArtefactCount);
            Assert.Equal("2", Text("Temple/Canvas/Counter/Count"));
            Assert.Equal("Hermes blesses you!", Text("PerkPopup(Clone)/Main/Title"));
            Assert.Equal("15 per cent faster", Text("PerkPopup(Clone)/Main/Info/Value/Text"));
            // The god rays are kept so their deactivation can be checked after the popup closes.
            GameObject rays = Player.Find("Temple/Ring/GodRays");
            Assert.NotNull(rays);
            Assert.False(Interactable("Temple/Canvas/Activate"));

            Player.Click("PerkPopup(Clone)/Main/Close");
            Player.Wait(1f);
            Assert.Null(Player.Find("PerkPopup(Clone)"));
            Assert.False(rays.activeSelf);

            Player.Click("Temple/Canvas/Back");
            Player.Wait(0.5f);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            // Back on the map, the temple counter shows the 2 artefacts left.
            Assert.Equal("2", Text("MetaCanvas/Temple/Count"));
        }

        [Fact]
        public void TempleShownAgain_OneClickDrawsOnce()
        {
            OpenTemple(12);
            GameObject temple = Player.Find("Temple");
            // Turning the temple off and on again must not double the click handling: one click
            // leaves a single DOTweenPath under the counter.
            temple.SetActive(false);
            temple.SetActive(true);
            Player.Wait(1f);
            Player.Click("Temple/Canvas/Activate");
            Player.Wait(0.25f);
            Assert.Single(Player.Find("Temple/Canvas/Counter").GetComponentsInChildren<DG.Tweening.DOTweenPath>());
        }

        // The angle of a symbol around the ring's centre, in the world.
        static float WorldAngle(string god)
        {
            // Atan2 of the offset gives degrees counter-clockwise from the ring's right, so 90 is
            // straight above the centre; an offset of (0, 2) gives 90.
            Vector3 d = Player.Find("Temple/Ring/Symbol_" + god).transform.position - Player.Find("Temple/Ring").transform.position;
            return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
        }

        [Fact]
        public void GodButtonTurnsItsSymbolToTheTop_AndShowsTheInfoOfAnOwnedPerkOnly()
        {
            // Hephaestus and Athena are owned before the temple opens, while Zeus and Hermes are
            // not, so turning to those two shows no popup.
            PlayerData.SaveInt("HephaestusPerkLevel", 1);
            PlayerData.SaveInt("AthenaPerkLevel", 1);
            OpenTemple(0);
            Player.Click("Temple/Canvas/Gods/Zeus");
            Player.Wait(1f);
            Assert.Equal(90f, WorldAngle("Zeus"), 1);
            Player.Click("Temple/Canvas/Gods/Hermes");
            Player.Wait(1f);
            Assert.Equal(90f, WorldAngle("Hermes"), 1);
            Assert.Null(Player.Find("PerkPopup(Clone)"));

            // Raising Hephaestus to 2 while the temple is shown opens the popup with the upgrade
            // from 4 to 5 slots.
            Meta.HephaestusPerk.Level = 2;
            Player.Wait(3f);
            Assert.Equal("4 slots", Text("PerkPopup(Clone)/Main/Update/From/Text"));
            Assert.Equal("5 slots", Text("PerkPopup(Clone)/Main/Update/To/Text"));
            Assert.Equal("+1", Text("PerkPopup(Clone)/Main/Update/Delta"));
            Player.Click("PerkPopup(Clone)/Main/Close");
            Player.Wait(1f);

            Player.Click("Temple/Canvas/Gods/Hephaestus");
            Player.Wait(1f);
            Assert.Equal(90f, WorldAngle("Hephaestus"), 1);
            Assert.Equal("5 slots", Text("PerkPopup(Clone)/Main/Info/Value/Text"));
            Assert.Equal("The smith of the gods forges a larger tray.", Text("PerkPopup(Clone)/Main/Lore"));
            Player.Click("PerkPopup(Clone)/Main/TipButton");
            Player.Wait(0.5f);
            Assert.Equal("Blessed by Hephaestus: your tray holds more items.", Text("PerkPopup(Clone)/Tip/Text"));
            Player.Click("PerkPopup(Clone)/Tip/Back");
            Player.Wait(0.5f);
            Assert.Null(Player.Find("PerkPopup(Clone)/Tip"));
            Player.Click("PerkPopup(Clone)/Main/Close");
            Player.Wait(1f);

            Player.Click("Temple/Canvas/Gods/Athena"); // a perk with no effect promises none
            Player.Wait(1f);
            Assert.Equal("Athena's blessing is an honour; it gives no bonus.", Text("PerkPopup(Clone)/Main/Description"));
        }

        [Fact]
        public void DraggingTheRingTurnsIt()
        {
            OpenTemple(0);
            float before = WorldAngle("Zeus");
            Vector2 centre = Camera.main.WorldToScreenPoint(Player.Find("Temple/Ring").transform.position);
            // Dragging the top proxy to 300 px right of the centre turns the ring a quarter
            // clockwise: DeltaAngle gives -90 for Zeus.
            Player.Drag("Temple/Ring/ProxyTop", centre + new Vector2(300f, 0f));
            Assert.Equal(-90f, Mathf.DeltaAngle(before, WorldAngle("Zeus")), 1);
        }

        [Fact]
        public void DrawFollowsTheRuleOfTheLevelsOwned_FallsBackToANewPerk_NoneOnceAllAreFull_LevelsAndArtefactsArePerProfile()
        {
            Player.LoadScene(1);
            // With no levels the draw gives Hermes, and with Hermes at 1 it gives Hephaestus. With
            // only Hephaestus at 1, all 20 draws give a perk still at level 0, and with Zeus at 3
            // as well, all 20 give Hephaestus.
            Assert.Same(Meta.HermesPerk, Meta.SelectRandomPerk());
            Meta.HermesPerk.Level = 1;
            Assert.Same(Meta.HephaestusPerk, Meta.SelectRandomPerk());
            Meta.HermesPerk.Level = 0;
            Meta.HephaestusPerk.Level = 1;
            for (int i = 0; i < 20; i++)
            {
                Assert.Equal(0, Meta.SelectRandomPerk().Level);
            }
            Meta.ZeusPerk.Level = 3;
            Meta.ArtefactCount = 7;
            for (int i = 0; i < 20; i++)
            {
                Assert.Same(Meta.HephaestusPerk, Meta.SelectRandomPerk());
            }

            // Levels and artefacts are per profile. Profile 1 starts at 0 of each, and with every
            // perk at 3 there the draw returns null. Back on profile 0 the totals are 3 + 1 = 4
            // levels and 7 artefacts.
            PlayerData.CreateProfile(1, "Other");
            PlayerData.CurrentProfileIndex = 1;
            Assert.Equal(0, Meta.TotalPerkLevels);
            Assert.Equal(0, Meta.ArtefactCount);
            foreach (GodPerk perk in Meta.perks)
            {
                perk.Level = 3;
            }
            Assert.Null(Meta.SelectRandomPerk());
            PlayerData.CurrentProfileIndex = 0;
            Assert.Equal(4, Meta.TotalPerkLevels);
            Assert.Equal(7, Meta.ArtefactCount);
        }

        [Fact]
        public void LevelledPerksChangeTheNextLevel_HermesHeroSpeedAndHephaestusTraySize_NoneInTheFirstLevel()
        {
            StartLevel(3);
            // Level 3 without perks gives tray size 3 and speed 3. Hermes and Hephaestus at 1 give
            // 4 slots and 3 × 1.15 = 3.45, but level 1 keeps speed 3.
            Assert.Equal((3, 3f), (Hero.Instance.Inventory.GetSize(), Hero.Instance.Speed));

            Meta.HermesPerk.Level = 1;
            Meta.HephaestusPerk.Level = 1;
            StartLevel(3);
            Player.Wait(1f);
            Assert.Equal(4, Hero.Instance.Inventory.GetSize());
            Assert.Equal(3f * 1.15f, Hero.Instance.Speed, 3); // "15 per cent faster" than the level's hero

            StartLevel(1);
            Player.Wait(1f);
            Assert.Equal(3f, Hero.Instance.Speed);
        }

        [Fact]
        public void TheOtherPerksReachTheLevel_ZeusCharges_PoseidonPatience_HeraPace_DemeterExtraOrders_DionysusRestockScore()
        {
            foreach (string god in new[] { "Zeus", "Poseidon", "Hera", "Dionysus" })
            {
                PlayerData.SaveInt(god + "PerkLevel", 1);
            }
            PlayerData.SaveInt("DemeterPerkLevel", 3); // three customers, one in each third of the schedule
            var extra = new System.Collections.Generic.List<Service>();
            StartLevel(3);
            // Collects the services marked specialQuickService from each customer's order list as
            // its parameters are set. It is added after StartLevel, so it sees only customers set
            // up later.
            Events.onSetCustomerParameters.AddListener(c => extra.AddRange(c.Parameters.orderList.Select(o => o.service).Where(s => s.specialQuickService)), this);
            Assert.True(Player.WaitUntil(() => CustomerSpawner.Instance.activeCustomers.Count == 1));

            var massage = Resources.Load<Service>("Scenes/Location1/Services/Massage");
            StationParameters table = Player.Find("Location1/MassageTable").GetComponent<Station>().parameters;
            // With the perks, the table's mood drop lasts 8000 + 2000 and its quick service 4000 +
            // 2000, and its work clip runs 90% of 2000. The Massage asset's own duration stays
            // 2000.
            Assert.Equal(8000 + 2000, table.customerMoodDroppingDuration);
            Assert.Equal(4000 + 2000, table.services[0].quickServiceTime);
            Assert.Equal((int) (2000 * 0.9f), table.services[0].customerWorkAnimation.duration);
            Assert.Equal(2000, massage.customerWorkAnimation.duration);

            Assert.True(Player.WaitUntil(() => extra.Count > 0, 12f)); // the first three customers take the seats
            Assert.All(extra, s => Assert.Equal(5000, s.quickServiceTime));

            // Each product's work is awaited by name. The two Towels clicks add no score, and
            // Cupboard adds 10. Each pass has its own done flag, so earlier listeners do not
            // affect it.
            foreach (string button in new[] { "Towels", "Towels", "Cupboard" })
            {
                int score = ScoreSystem.Instance.GetScore();
                bool done = false;
                Events.workFinished.AddListener(b => done |= b.name == button, this);
                Player.Click("Products/" + button);
                Assert.True(Player.WaitUntil(() => done));
                Assert.Equal(button == "Cupboard" ? 10 : 0, ScoreSystem.Instance.GetScore() - score);
            }

            // Two quick clicks on CreateCustomer raise createCustomer once.
            int created = 0;
            Events.createCustomer.AddListener(_ => created++, this);
            Player.Click("GameBar/CreateCustomer");
            Player.Click("GameBar/CreateCustomer");
            Assert.Equal(1, created);
        }

        // The notice of an achievement won on the map stays over the back shelf in a level: a tap there still reaches the shelf.
        [Fact]
        public void ATapOnTheAchievementNoticeReachesTheShelfUnderIt()
        {
            OpenWorldMap();
            // Two firstResultPlayed events complete an achievement, so its notice is up when level
            // 3 starts. LDSkipShop is set to 1 before the start.
            Events.firstResultPlayed.Invoke(null);
            Events.firstResultPlayed.Invoke(null);
            PlayerPrefs.SetInt("LDSkipShop", 1);
            LevelsManifest.StartLevel(Resources.Load<Level>("Levels/Level3"));
            Player.Wait(1f);
            bool worked = false;
            Events.workFinished.AddListener(b => worked |= b.name == "Herbs", this);
            Assert.NotNull(Player.Find("AchievementNotification(Clone)"));
            // A tap at the Herbs product's screen point, under the notice, must still start its
            // work.
            Player.Tap(Player.ScreenPoint(Player.Find("Products/Herbs")));
            Assert.True(Player.WaitUntil(() => worked));
        }

        [Fact]
        public void AchievementsCountTheirEvents_ACompletedOnesRewardAddsArtefactsOnceAndGreysOut()
        {
            OpenWorldMap();
            const string slots = "MetaCanvas/AchievementsPopup/Scroll/";
            // Two firstResultPlayed events bring LevelsWon to 2/2 and show its "First shifts"
            // notice. Its reward can then be claimed, while TempleVisits at 0/3 cannot.
            Events.firstResultPlayed.Invoke(null);
            Events.firstResultPlayed.Invoke(null);
            Player.Frame();
            Assert.Equal("First shifts", Text("AchievementNotification(Clone)/Title"));
            Player.Click("AchievementNotification(Clone)/Close");
            Player.Click("MetaCanvas/Achievements");
            Player.Wait(1f);
            Assert.Equal("2/2", Text(slots + "LevelsWon/Count"));
            Assert.Equal("You won two days.", Text(slots + "LevelsWon/Description"));
            Assert.Equal("0/3", Text(slots + "TempleVisits/Count"));
            Assert.Equal("Visit the temple three times.", Text(slots + "TempleVisits/Description"));
            Assert.False(Interactable(slots + "TempleVisits/Reward"));

            // Claiming adds 10 artefacts and greys the button to Color.gray. After 3 s the map
            // counter shows 10 and the temple badge is up.
            Player.Click(slots + "LevelsWon/Reward");
            Assert.Equal(10, Meta.ArtefactCount);
            Assert.False(Interactable(slots + "LevelsWon/Reward"));
            Assert.Equal(Color.gray, Player.Find(slots + "LevelsWon/Reward").GetComponent<Image>().color);
            Player.Wait(3f);
            Assert.Equal("10", Text("MetaCanvas/Temple/Count"));
            Assert.NotNull(Player.Find("MetaCanvas/Temple/Notification"));
            Player.Click("MetaCanvas/AchievementsPopup/Close");
            Player.Wait(1f);
            Assert.Null(Player.Find("MetaCanvas/AchievementsPopup"));

            // After Restart the claim is read back. The reward stays off, Done is shown, and the
            // artefacts stay 10, so the reward is not paid twice.
            Restart();
            OpenWorldMap();
            Player.Click("MetaCanvas/Achievements");
            Player.Wait(1f);
            Assert.False(Interactable(slots + "LevelsWon/Reward"));
            Assert.NotNull(Player.Find(slots + "LevelsWon/Done"));
            Assert.Equal(10, Meta.ArtefactCount);

            Meta.ZeusPerk.Level = 1; // the badge shows while a reward waits, and goes with the last one
            LevelsManifest.LoadWorldMap();
            Player.Wait(0.5f);
            Assert.NotNull(Player.Find("MetaCanvas/Achievements/Notification"));
            Player.Click("MetaCanvas/Achievements");
            Player.Wait(1f);
            Player.Click(slots + "FirstPerk/Reward");
            Assert.Null(Player.Find("MetaCanvas/Achievements/Notification"));
        }

        [Fact]
        public void StarsWonBecomeArtefactsOnTheMap_TheTempleBadgeShowsFromTen()
        {
            Player.LoadScene(1);
            // Starting at 8 there is no badge. Three unlock events add one each, giving 8 + 3 =
            // 11, and after 3 s the map shows 11 with the badge.
            Meta.ArtefactCount = 8;
            OpenWorldMap();
            Assert.Equal("8", Text("MetaCanvas/Temple/Count"));
            Assert.Null(Player.Find("MetaCanvas/Temple/Notification"));
            Events.totalArtefactUnlocked.Invoke(3);
            for (int i = 1; i <= 3; i++)
            {
                Events.artefactUnlockedID.Invoke(i);
                Events.onArtefactsUnlocked.Invoke(Player.Find("Day3").transform);
                Player.Wait(0.3f);
            }
            Assert.Equal(11, Meta.ArtefactCount);
            Player.Wait(3f);
            Assert.Equal("11", Text("MetaCanvas/Temple/Count"));
            Assert.NotNull(Player.Find("MetaCanvas/Temple/Notification"));
        }

        [Fact]
        public void MetaGameCheatsSetArtefactsAndLevels_AllPerksFullHideTheDraw()
        {
            OpenTemple(0);
            // The cheat's count reaches the temple counter and enables the draw. Adding a level at
            // index 9 gives Hermes, which the popup and the status log confirm.
            CheatManager.Run("MetaGameSetArtefactCount", "20");
            Assert.Equal("20", Text("Temple/Canvas/Counter/Count"));
            Assert.True(Interactable("Temple/Canvas/Activate"));
            CheatManager.Run("MetaGameAddLevel", "9");
            Player.Wait(3f);
            Assert.Equal("Hermes blesses you!", Text("PerkPopup(Clone)/Main/Title"));
            CheatManager.Run("MetaGameStatus");
            Assert.Contains("[Cheat] 9 : Hermes 1", Player.Logs);
            // Index 12 is outside 0 to 11, so the cheat only logs a message. Resetting index 9
            // puts Hermes back to 0.
            CheatManager.Run("MetaGameAddLevel", "12");
            Assert.Contains("[Cheat] godIndex should bebetwwen 0 and 11", Player.Logs);
            CheatManager.Run("MetaGameResetLevel", "9");
            Assert.Equal(0, Meta.HermesPerk.Level);

            foreach (GodPerk perk in Meta.perks)
            {
                perk.Level = 3;
            }
            // With every perk at 3 the add cheat logs that the perk is full, and after 3 s the
            // Activate button is gone. Resetting all levels brings the total to 0.
            CheatManager.Run("MetaGameAddLevel", "0");
            Assert.Contains("[Cheat] Meta game perk already level 3!", Player.Logs);
            Player.Wait(3f);
            Assert.Null(Player.Find("Temple/Canvas/Activate"));
            CheatManager.Run("MetaGameResetAllLevels");
            Assert.Equal(0, Meta.TotalPerkLevels);
        }
    }
}
