/*
 * Checks quality across scene loads and restarts. The first start applies antialiasing 4 and
 * begins probing. A user's choice of low quality survives a restart with a 60 frame target. The
 * RetryAutoQuality cheat probes again, and within ten seconds settles on quality 2, which counts
 * as HD.
 */
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class QualityTests : PlayerTest
    {
        [Fact]
        public void QualityIsAppliedAtStart_TheUsersChoiceIsKept_ProbingSettlesOnAStableRate()
        {
            Player.LoadScene(1);
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.True(PerformanceManager.IsProbing);

            PerformanceManager.UserSetQuality(false);
            Assert.Equal(0, QualitySettings.antiAliasing);
            Restart();
            Player.LoadScene(1);
            Assert.Equal(0, ScriptableObjectSingleton<GameQualityManager>.Instance.CurrentQuality);
            Assert.Equal(0, QualitySettings.antiAliasing);
            Assert.Equal(60, Application.targetFrameRate);

            CheatManager.Run("RetryAutoQuality");
            Player.Frame();
            Assert.Equal(4, QualitySettings.antiAliasing);
            Player.Wait(10.1f);
            Assert.False(PerformanceManager.IsProbing);
            Assert.Equal(2, PerformanceManager.CurrentQuality);
            Assert.True(PerformanceManager.IsHD());
        }
    }
}
