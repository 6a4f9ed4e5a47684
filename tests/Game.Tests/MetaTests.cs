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

        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(MetaGameSystem.Instance);
            base.Dispose();
        }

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
            Meta.ArtefactCount = artefacts;
            Player.Click("MetaCanvas/Temple");
            Player.Wait(1f);
            Assert.Equal("Temple", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TempleDrawSpendsTenArtefactsOnAPerkShownInItsPopup_TooFewLeaveTheButtonOff_BackReturnsToTheMap()
        {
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
            Assert.Equal("2", Text("MetaCanvas/Temple/Count"));
        }
    }
}
