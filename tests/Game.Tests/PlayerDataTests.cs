/*
 * Tests the per-profile save store against the temporary data folder that the base class sets up.
 * Profiles are created, selected, renamed and deleted, and a value saved under one profile must
 * not be visible from another. Restart drops the engine's state but keeps the saved files, so any
 * value asserted after it must have been written to disk. Listeners are registered with the test
 * as their owner and are removed by UnregisterFromAllEvents at the end of each test that adds
 * them.
 */
using System.Collections.Generic;
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;
using static ELRENOR.Currency;

namespace Game.Tests
{
    public class PlayerDataTests : PlayerTest
    {
        [Fact]
        public void Profiles_CreateRenameSelectDelete_KeepTheirValuesApart()
        {
            // Records every profile event as its kind and index, in order, so the final assertion
            // checks both which events fired and their sequence.
            var seen = new List<string>();
            var e = GameEventSystem.Events;
            e.onProfileCreated.AddListener(i => seen.Add("created " + i), this);
            e.onProfileRenamed.AddListener(i => seen.Add("renamed " + i), this);
            e.onProfileSelected.AddListener(i => seen.Add("selected " + i), this);
            e.onProfileDeleted.AddListener(i => seen.Add("deleted " + i), this);

            PlayerData.CreateProfile(0, "Ann");
            // The name has spaces around it, but the rename below replaces it, so this test does
            // not show whether those spaces are kept.
            PlayerData.CreateProfile(1, " Bob ");
            // Selecting profile 0 fires 'selected 0', and the SaveInt that follows writes under
            // that profile.
            PlayerData.CurrentProfileIndex = 0;
            PlayerData.SaveInt("Stars", 5);
            PlayerData.CurrentProfileIndex = 1;
            // Stars was saved only under profile 0, so profile 1 has no such key and LoadInt
            // returns the default, 0.
            Assert.False(PlayerData.HasKey("Stars"));
            Assert.Equal(0, PlayerData.LoadInt("Stars", 0));
            PlayerData.SaveInt("Stars", 7);
            // Renaming fires 'renamed 1', and the expected list shows that it raises no selection
            // event.
            PlayerData.SetProfileName(1, "Bobby");
            Assert.Equal(new[] { "Ann", "Bobby" }, new[] { PlayerData.GetProfileName(0), PlayerData.GetProfileName(1) });
            Assert.Equal(2, PlayerData.ProfilesCount);

            // After the restart, the selected profile (1) and its Stars value of 7 come back from
            // disk. No event is expected from this reload, because the next expected event is the
            // explicit selection of profile 0.
            Restart();
            Assert.Equal(1, PlayerData.CurrentProfileIndex);
            Assert.Equal(7, PlayerData.LoadInt("Stars", 0));
            PlayerData.CurrentProfileIndex = 0;
            Assert.Equal(5, PlayerData.LoadInt("Stars", 0));

            // Deleting profile 1 also drops its saved values: a new profile created in the same
            // slot reads Stars as the default 0, not the old 7.
            PlayerData.DeleteProfile(1);
            Assert.False(PlayerData.HasProfile(1));
            Assert.Equal(1, PlayerData.ProfilesCount);
            PlayerData.CreateProfile(1, "Cid");
            PlayerData.CurrentProfileIndex = 1;
            Assert.Equal(0, PlayerData.LoadInt("Stars", 0));
            // Nine events are expected: two creations, the two selections before the restart, the
            // rename, the selection of 0 after the restart, the deletion, and the new creation
            // with its selection.
            Assert.Equal(new[] { "created 0", "created 1", "selected 0", "selected 1", "renamed 1", "selected 0", "deleted 1", "created 1", "selected 1" }, seen);
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        [Fact]
        public void ProfileNames_MustBeNonBlankShortAndUnlikeTheOthers()
        {
            // The cases show the rules. A blank name fails. An 11-character name fails where a
            // 10-character one passes. " ann" fails against profile 0's "Ann", so the clash check
            // ignores surrounding spaces and letter case. "Ann" passes for index 0, the profile
            // that already holds it. "Bob" passes when the third argument is 1 instead of 5.
            PlayerData.CreateProfile(0, "Ann");
            PlayerData.CreateProfile(1, "Bob");
            Assert.False(PlayerData.NameIsValid("  ", 2, 5));
            Assert.False(PlayerData.NameIsValid("Abcdefghijk", 2, 5));
            Assert.False(PlayerData.NameIsValid(" ann", 2, 5));
            Assert.True(PlayerData.NameIsValid("Ann", 0, 5));
            Assert.True(PlayerData.NameIsValid("Bob", 2, 1));
            Assert.True(PlayerData.NameIsValid("Abcdefghij", 2, 5));
        }

        [Fact]
        public void TypedValuesAndObjects_FollowTheProfile_DeviceFlagsDoNot()
        {
            // ProfileBool and ProfileString values are stored per profile, while SavedBool is not.
            // The asserts after switching to profile 1 tell the two kinds apart.
            var done = new PlayerData.ProfileBool("Done", false);
            var title = new PlayerData.ProfileString("Title", "none");
            var probing = new SavedBool("Probe", true);
            PlayerData.CurrentProfileIndex = 0;
            done.Value = true;
            title.Value = "Chief";
            probing.Value = false;
            PlayerData.SaveObject("Result", new ScoreSystem.LevelResult { starsReached = 2, mouseFound = true });
            PlayerData.CurrentProfileIndex = 1;
            // Under profile 1, done and title fall back to their defaults, but probing keeps
            // false, the value set under profile 0, so that flag is shared across profiles.
            Assert.False(done);
            Assert.Equal("none", (string)title);
            Assert.False(probing);
            // LoadObject returns the default it is given (null here) when the profile has no such
            // key.
            Assert.Null(PlayerData.LoadObject("Result", null));
            PlayerData.CurrentProfileIndex = 0;
            var result = (ScoreSystem.LevelResult)PlayerData.LoadObject("Result", null);
            Assert.Equal(2, result.starsReached);
            Assert.True(result.mouseFound);
            // Deleting one key leaves profile 0's other saved values in place, such as done.
            PlayerData.Delete("Result");
            Assert.False(PlayerData.HasKey("Result"));
            Assert.True(done);
        }

        [Fact]
        public void Coins_EarnedAndSpent_PersistAcrossARestart_OverspendingFails()
        {
            // OnCurrencyChange reports the currency of each successful earn or spend.
            // diamondsCountChanged is counted separately and is expected to fire only for the
            // diamond earn.
            var changes = new List<eCurrency>();
            int diamondChanges = 0;
            GameEventSystem.Events.OnCurrencyChange.AddListener(c => changes.Add(c), this);
            GameEventSystem.Events.diamondsCountChanged.AddListener(() => diamondChanges++, this);
            Earn(eCurrency.coin, 100);
            Assert.True(Spend(eCurrency.coin, 30));
            Earn(eCurrency.diamond, 2);
            // There are three changes: the coin earn, the coin spend and the diamond earn.
            Assert.Equal(new[] { eCurrency.coin, eCurrency.coin, eCurrency.diamond }, changes);
            Assert.Equal(1, diamondChanges);

            Restart();
            Assert.Equal(70, GetAvailableAmount(eCurrency.coin));
            // Spending 71 of 70 coins and spending a negative amount both return false, and the
            // balance stays at 70.
            Assert.False(Spend(eCurrency.coin, 71));
            Assert.False(Spend(eCurrency.coin, -5));
            Assert.Equal(70, GetAvailableAmount(eCurrency.coin));
            Assert.Equal(3, changes.Count);
            // The 2 diamonds earned before the restart are spent down to exactly 0.
            Assert.True(Spend(eCurrency.diamond, 2));
            Assert.Equal(0, GetAvailableAmount(eCurrency.diamond));
            PlayerData.CurrentProfileIndex = 1;
            // Currency is saved per profile, so profile 1 holds no coins.
            Assert.Equal(0, GetAvailableAmount(eCurrency.coin));
            GameEventSystem.UnregisterFromAllEvents(this);
        }
    }
}
