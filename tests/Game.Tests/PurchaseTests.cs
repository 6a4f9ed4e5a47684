/*
 * Checks three things, each from the main scene loaded into a fresh engine state: the world map's
 * paywall, the ad manager when there is no ad service, and the rating prompt. The paywall is
 * expected to answer as unpaid, so locked levels stay locked and purchase callbacks report false.
 * The ad coroutine is expected to end at once with a not-using-ads status. The rating prompt's
 * answer is kept in PlayerPrefs and still holds after a restart.
 */
using System.Collections;
using ALSATO;
using ELRENOR;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PurchaseTests : PlayerTest
    {
        /// <summary>
        /// Loads the main scene, opens the world map and gives its day buttons a tenth of a second
        /// to appear; Day(n) then finds them by the name "Day" plus the number.
        /// </summary>
        void OpenWorldMap()
        {
            Player.LoadScene(1);
            LevelsManifest.LoadWorldMap();
            Player.Wait(0.1f);
        }

        static WorldMapDayButton_UI Day(int n) => Player.Find("Day" + n).GetComponent<WorldMapDayButton_UI>();

        [Fact]
        public void PaywallAnswersUnpaid_TheLevelPastTheFreeOnesStaysLocked_AndItsBuyButtonStays()
        {
            OpenWorldMap();
            Assert.False(IAPManager.IsGameUnlocked);
            // Day 3's level is free and day 4's is not, so only day 4 carries a GameLocked
            // overlay.
            Assert.True(IAPManager.IsLevelFree(Day(3).level));
            Assert.False(IAPManager.IsLevelFree(Day(4).level));
            Assert.Null(Player.Find("Day3/GameLocked(Clone)"));
            int shown = UnpaidIAP.PaywallsShown, showed = 0, closed = 0;
            GameEventSystem.Events.OnPaywallShowed.AddListener(() => showed++, this);
            GameEventSystem.Events.OnPaywallClosed.AddListener(() => closed++, this);

            // Clicking the lock shows the paywall once, and it is closed within 0.2 seconds
            // without any further input; the lock itself stays.
            Assert.True(Player.Click("Day4/GameLocked(Clone)"));
            Player.Wait(0.2f);
            Assert.Equal((shown + 1, 1, 1), (UnpaidIAP.PaywallsShown, showed, closed));
            Assert.NotNull(Player.Find("Day4/GameLocked(Clone)"));
            bool? bought = null;
            // The callback must arrive with false at once, because bought is checked on the next
            // line without waiting.
            IAPManager.ShowPaywall(b => bought = b);
            Assert.False(bought);
            Assert.False(IAPManager.IsGameUnlocked);
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        [Fact]
        public void NoAdService_ShowAdReportsNotUsingAds_AndTheLevelGoesOn()
        {
            Player.LoadScene(1);
            Player.Frame();
            AdsManager ads = Singleton<AdsManager>.Instance;
            // The ad canvas stays hidden and the remote ads switch is off.
            Assert.False(ads.GetComponent<Canvas>().enabled);
            Assert.False(ads.UseAdsRemoteValue);
            bool done = false;
            // Then wraps the ShowAd coroutine so that done becomes true only after it has
            // finished; a single frame is expected to be enough.
            ads.StartCoroutine(Then(ads.ShowAd(Resources.Load<Level>("Levels/Level4")), () => done = true));
            Player.Frame();
            Assert.True(done);
            Assert.Equal(AdsManager.AdsStatus.NotUsingAds, ads.Status);
            Assert.True(AdsManager.StopOnAdError);
        }

        /// <summary>
        /// Runs first to its end by yielding it as a nested coroutine, then calls then.
        /// </summary>
        static IEnumerator Then(IEnumerator first, System.Action then)
        {
            yield return first;
            then();
        }

        [Fact]
        public void RatingPrompt_ShowsUntilAnswered_ThenRemembersTheAnswer()
        {
            OpenWorldMap();
            GameEventSystem.Events.unlockedPlayed.Invoke(Day(2)); // a level that asks for no rating opens at once
            Assert.NotNull(Player.Find("MainCanvas/Level Level2 popup"));
            Player.Click("MainCanvas/Level Level2 popup/Close");
            Player.Wait(0.5f);
            // Day 3 brings the rating prompt, but with a delay: the dialog is absent after 0.9
            // seconds and present 0.2 seconds later.
            GameEventSystem.Events.unlockedPlayed.Invoke(Day(3));
            Player.Wait(0.9f);
            Assert.Null(Player.Find("DialogPopup(Clone)"));
            Player.Wait(0.2f);
            Assert.Equal("Enjoying the game?", Player.Find("DialogPopup(Clone)/Title").GetComponent<TextMeshProUGUI>().text);
            // Button0 closes the dialog without rating and leaves Rated at 0, so the prompt comes
            // back on the next play.
            Player.Click("DialogPopup(Clone)/Button0");
            Player.Wait(0.1f);
            Assert.Null(Player.Find("DialogPopup(Clone)"));
            Assert.Equal(0, PlayerPrefs.GetInt("Rated"));

            GameEventSystem.Events.unlockedPlayed.Invoke(Day(3));
            Player.Wait(1.1f);
            Assert.Equal("Rate", Player.Find("DialogPopup(Clone)/Button1/Label").GetComponent<TextMeshProUGUI>().text);
            // Button1, labelled Rate, stores Rated as 1.
            Player.Click("DialogPopup(Clone)/Button1");
            Assert.Equal(1, PlayerPrefs.GetInt("Rated"));

            // Rated is still 1 after the restart, so playing day 4 shows no rating dialog; the
            // paywall for that locked day is shown instead.
            Restart();
            OpenWorldMap();
            int shown = UnpaidIAP.PaywallsShown;
            GameEventSystem.Events.unlockedPlayed.Invoke(Day(4));
            Player.Wait(1.5f);
            Assert.Null(Player.Find("DialogPopup(Clone)"));
            Assert.Equal(shown + 1, UnpaidIAP.PaywallsShown);
        }
    }
}
