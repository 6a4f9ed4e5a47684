using ALSATO;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ObjectiveTests : PlayerTest
    {
        // Starts a level as the world map's Play button does, from the main scene.
        const string PushBalloon = "Location1/BalloonManager/ObjectiveBalloon/ObjectiveBalloon(Clone)";

        const string Gauge = "MainCanvas/ObjectiveGauge(Clone)";

        [Fact]
        public void PushObjective_AsksAfterTheShiftStarts_AClickSendsTheHero_TheCrateMoves_TheScoreRises()
        {
            StartLevel(2);
            Assert.True(Player.WaitUntil(() => Player.Find(PushBalloon), 20f));
            var push = Object.FindObjectOfType<PushObjective>();
            Transform crate = Player.Find("Objectives/Crate").transform;
            float startX = crate.position.x;
            int score = AutoSingleton<ScoreSystem>.Instance.GetScore();

            Player.Click(PushBalloon);

            Assert.True(Player.WaitUntil(() => push.IsFinished, 20f));
            Assert.True(push.IsSuccessfull);
            Assert.Null(Player.Find(PushBalloon));
            Assert.True(crate.position.x < startX - 1.5f);
            Assert.Equal(score + push.scoreForObjective, AutoSingleton<ScoreSystem>.Instance.GetScore());
            Assert.Equal(1f, Player.Find(Gauge + "/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount);
            Assert.NotNull(Player.Find(Gauge + "/Success"));
        }

        [Fact]
        public void PushObjective_LeftUndone_FailsAtTheEndOfTheShift()
        {
            StartLevel(2);
            Assert.True(Player.WaitUntil(() => Player.Find(PushBalloon), 20f));
            var push = Object.FindObjectOfType<PushObjective>();
            Assert.NotNull(Player.Find(Gauge));

            Assert.True(Player.WaitUntil(() => push.IsFinished, 100f));
            Assert.False(push.IsSuccessfull);
            Assert.NotNull(Player.Find(Gauge + "/Failure"));
        }
    }
}
