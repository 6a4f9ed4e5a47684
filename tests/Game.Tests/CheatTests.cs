/*
 * Exercises the cheat registry through its static calls. Cheats are found and run by name, some
 * with a string argument, and a cheat's label shows the state it last set. After scene 1 loads,
 * the ads test mode label flips from False to True, SetMinFPS with "25" shows in its label, and
 * PointableStatus writes its report to the player's log. An unknown name, a missing argument or a
 * non-numeric one throws ArgumentException.
 */
using System;
using System.Reflection;
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CheatTests : PlayerTest
    {
        [Fact]
        public void CheatRunsByName_WithItsArgument_AndShowsItsLabel()
        {
            Player.LoadScene(1);
            Assert.Equal("Toggle Ads Test Mode False", CheatManager.Find("ToggleAdsTestMode").Label);
            CheatManager.Instance.Show = true;
            CheatManager.Run("ToggleAdsTestMode");
            Assert.Equal("Toggle Ads Test Mode True", CheatManager.Find("ToggleAdsTestMode").Label);
            // Running the cheat also closes the cheat menu that was shown just before.
            Assert.False(CheatManager.Instance.Show);

            CheatManager.Run("SetMinFPS", "25");
            Assert.Equal("MinFPS : 25", CheatManager.Find("SetMinFPS").Label);
            Assert.Equal("Set_720p", CheatManager.Find("Set_720p").Label);
            CheatManager.Run("PointableStatus");
            Assert.Contains("[Cheat] Blocking : Nothing", Player.Logs);
        }

        [Fact]
        public void UnknownCheatsAndWrongArguments_AreRefused()
        {
            Assert.Throws<ArgumentException>(() => CheatManager.Run("NoSuchCheat"));
            Assert.Throws<ArgumentException>(() => CheatManager.Run("SetMinFPS"));
            Assert.Throws<ArgumentException>(() => CheatManager.Run("SetMinFPS", "many"));
            Assert.Contains(CheatManager.Cheats, c => c.Name == "LoadPrompt" && c.Category == CheatCategory.Global);
        }
    }
}
