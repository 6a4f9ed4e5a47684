/*
 * Exercises the popup stack, dialogs, loading screen, pause menu, subtitles and typewriter card,
 * and checks their state after single frames or timed waits. The constructor opens the main frame
 * without its menu, so each test starts with nothing on the stack. Listeners are added to
 * GameEventSystem events with this instance as their second argument, and Dispose passes the same
 * instance to UnregisterFromAllEvents before the base cleanup. Windows are found by hierarchy
 * paths such as "DialogPopup(Clone)/Button1", so renaming a prefab child breaks these lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALSATO;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WindowTests : PlayerTest, IDisposable
    {
        static EventHolder Events => GameEventSystem.Events;

        public WindowTests()
        {
            // Starting without the menu lets tests compare the whole PopupManager.stack, for
            // example to { Blocker, dialog } or to empty.
            OpenMainFrameWithoutMenu();
        }

        public new void Dispose()
        {
            // The listener lambdas capture this test's locals, so they are dropped here rather
            // than left registered for later tests.
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        static string Text(string path) => Player.Find(path).GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// A window with no CanvasGroup counts as visible. With one, it is visible only while alpha
        /// is above zero, so a hidden window can still be active and on the stack.
        /// </summary>
        static bool Visible(Component window) => !(window.GetComponent<CanvasGroup>() is CanvasGroup g) || g.alpha > 0f;

        /// <summary>
        /// Null when no blocker clone is under MainCanvas. Assert.False(Blocker) relies on Unity's
        /// bool conversion to detect a destroyed blocker.
        /// </summary>
        static UI_Blocker Blocker => Player.Find("MainCanvas/Blocker(Clone)")?.GetComponent<UI_Blocker>();

        [Fact]
        public void PopupStacksOverTheBlocker_FullScreenOneHidesThoseBeneathUntilItCloses()
        {
            // Open and close events are recorded in order. Blocker close events are filtered out
            // of the final check.
            var events = new List<string>();
            Events.onOpenPopup.AddListener(p => events.Add("open " + p.name), this);
            Events.onClosedPopup.AddListener(p => events.Add("close " + p.name), this);

            TMPPopupDialog dialog = PopupManager.PopWindow(PopupManager.popupList.dialogPopup);
            dialog.Init(null, "Title", "Message", "OK");
            Player.Frame();
            Assert.Same(PopupManager.FindMainCanvas().transform, dialog.transform.parent);
            // Stack order is bottom first: the blocker goes right below the dialog, both on the
            // stack and as the previous sibling, with a half-transparent black image.
            Assert.Equal(new PopupBaseWindow[] { Blocker, dialog }, PopupManager.stack);
            Assert.Equal(dialog.transform.GetSiblingIndex() - 1, Blocker.transform.GetSiblingIndex());
            Assert.Equal(new Color(0f, 0f, 0f, 0.5f), Blocker.GetComponent<Image>().color);

            // The full-screen survey hides the dialog and blocker by alpha but leaves them in
            // place, so closing it restores both exactly.
            SurveyPopup survey = PopupManager.PopWindow<SurveyPopup>();
            Player.Frame();
            Assert.Same(survey, PopupManager.stack.Last());
            Assert.False(Visible(dialog));
            Assert.False(Visible(Blocker));

            Player.Click("SurveyPopup(Clone)/Close");
            Assert.Null(Player.Find("SurveyPopup(Clone)"));
            Assert.True(Visible(dialog));
            Assert.Equal(new PopupBaseWindow[] { Blocker, dialog }, PopupManager.stack);
            Assert.True(Visible(Blocker));
            Assert.DoesNotContain(PopupManager.stack, w => w is SurveyPopup);
            Assert.Equal(new[] { "open Blocker(Clone)", "open DialogPopup(Clone)", "open SurveyPopup(Clone)", "close SurveyPopup(Clone)" },
                events.Where(e => !e.StartsWith("close Blocker")));
        }

        [Fact]
        public void StackKeepsBlockerUnderTopWindow_BackButtonClosesTheTop_ReusableWindowIsReused()
        {
            // The pause menu is pushed first. The later dialog must lift the blocker above the
            // pause menu and directly under itself.
            PauseMenu.OnPauseClicked();
            Player.Frame();
            PauseMenu pause = PopupManager.GetFromStack<PauseMenu>();
            var answers = new List<int>();
            TMPPopupDialog dialog = PopupManager.PopWindow(PopupManager.popupList.dialogPopup);
            dialog.Init(i => { answers.Add(i); dialog.Close(); }, "Quit?", "Your progress is saved.", "No", "Yes");
            Player.Frame();
            Assert.Equal(new PopupBaseWindow[] { pause, Blocker, dialog }, PopupManager.stack);
            Assert.True(pause.transform.GetSiblingIndex() < Blocker.transform.GetSiblingIndex());
            Assert.Equal(dialog.transform.GetSiblingIndex() - 1, Blocker.transform.GetSiblingIndex());

            // The back button answers the top dialog with -1, which differs from the button
            // indices 0 and 1, and leaves the pause menu on top.
            Events.OnBackButtonPressed.Invoke();
            Player.Frame();
            Assert.Equal(new[] { -1 }, answers);
            Assert.Same(pause, PopupManager.stack.Last());

            // A second back press unpauses and deactivates the pause menu instead of destroying
            // it.
            Events.OnBackButtonPressed.Invoke();
            Player.Frame();
            Assert.False(PauseManager.IsPaused);
            Assert.False(pause.gameObject.activeSelf);

            // Reopening reuses that same instance, so only one PauseMenu exists under the canvas,
            // inactive ones included. A further click toggles it off the stack.
            PauseMenu.OnPauseClicked();
            Player.Frame();
            Assert.Same(pause, PopupManager.GetFromStack<PauseMenu>());
            Assert.True(pause.gameObject.activeSelf && Visible(pause));
            Assert.Single(PopupManager.FindMainCanvas().GetComponentsInChildren<PauseMenu>(true));
            PauseMenu.OnPauseClicked();
            Player.Frame();
            Assert.Null(PopupManager.GetFromStack<PauseMenu>());
        }

        [Fact]
        public void DialogAnswersWithThePressedButtonsIndex()
        {
            var answers = new List<int>();
            TMPPopupDialog dialog = PopupManager.PopWindow(PopupManager.popupList.dialogPopup);
            dialog.Init(i => { answers.Add(i); dialog.Close(); }, "Quit?", "Your progress is saved.", "No", "Yes");
            Player.Frame();
            // Indices follow the order of the labels passed to Init: "No" is Button0 and index 0,
            // "Yes" is Button1 and index 1.
            Assert.Equal("Quit?", Text("DialogPopup(Clone)/Title"));
            Assert.Equal("Yes", Text("DialogPopup(Clone)/Button1/Label"));

            // Closing the last window also destroys the blocker, leaving the stack empty.
            Player.Click("DialogPopup(Clone)/Button1");
            Assert.Equal(new[] { 1 }, answers);
            Assert.Null(Player.Find("DialogPopup(Clone)"));
            Assert.Empty(PopupManager.stack);
            Assert.False(Blocker);
        }

        [Fact]
        public void InfoDialogShowsOneButtonThatClosesIt()
        {
            // ShowInfo uses the same dialog prefab with a single OK button, so Button1 is absent.
            BasePopupDialog.ShowInfo("Saved", "Your game was saved.");
            Player.Frame();
            Assert.Equal("Your game was saved.", Text("DialogPopup(Clone)/Message"));
            Assert.Equal("OK", Text("DialogPopup(Clone)/Button0/Label"));
            Assert.Null(Player.Find("DialogPopup(Clone)/Button1"));

            Player.Click("DialogPopup(Clone)/Button0");
            Assert.Null(Player.Find("DialogPopup(Clone)"));
            Assert.Empty(PopupManager.stack);
        }

        [Fact]
        public void LoadingScreenFadesInAndOutAndRaisesItsEvents()
        {
            int opened = 0, closed = 0;
            Events.loadingScreenOpened.AddListener(() => opened++, this);
            Events.loadingScreenClosed.AddListener(() => closed++, this);
            Canvas canvas = Player.Find("LoadingCanvas").GetComponent<Canvas>();
            Image image = canvas.GetComponent<Image>();

            // The fade takes between 0.1 and 0.3 seconds. At 0.1 s the alpha is partway and opened
            // has not fired. By 0.3 s the image is opaque black and opened has fired once.
            Events.requestOpenLoadingScreen.Invoke();
            Player.Wait(0.1f);
            Assert.True(canvas.enabled && image.color.a > 0f && image.color.a < 1f);
            Assert.Equal(0, opened);
            Player.Wait(0.2f);
            Assert.Equal(Color.black, image.color);
            Assert.Equal(1, opened);

            // Closing fades back to clear over the same span, then disables the canvas and raises
            // closed once.
            Events.requestCloseLoadingScreen.Invoke();
            Player.Wait(0.1f);
            Assert.True(image.color.a > 0f && image.color.a < 1f);
            Player.Wait(0.2f);
            Assert.Equal(Color.clear, image.color);
            Assert.False(canvas.enabled);
            Assert.Equal((1, 1), (opened, closed));
        }

        [Fact]
        public void LoadingScreen_ImmediateRequestOpensOnceEvenWhenPaused_CloseDuringOpeningFinishesTheOpeningFirst()
        {
            var events = new List<string>();
            Events.loadingScreenOpened.AddListener(() => events.Add("opened"), this);
            Events.loadingScreenClosed.AddListener(() => events.Add("closed"), this);
            // Time is paused before the requests, and afterwards Time.timeScale is expected back
            // at 1.
            TimeScale.Pause();

            // An immediate open followed at once by a normal open gives a single opened event.
            Events.requestOpenLoadingScreenImmediate.Invoke();
            Events.requestOpenLoadingScreen.Invoke();
            Player.Wait(0.3f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(new[] { "opened" }, events);

            // A close that arrives one frame into an opening fires the pending opened at once,
            // before the close fade, and closed follows within 0.3 s.
            Events.requestOpenLoadingScreen.Invoke();
            Player.Frame();
            Events.requestCloseLoadingScreen.Invoke();
            Assert.Equal(new[] { "opened", "opened" }, events);
            Player.Wait(0.3f);
            Assert.Equal(new[] { "opened", "opened", "closed" }, events);
        }

        [Fact]
        public void PauseMenuStopsGameTimeUntilResumed()
        {
            var changes = new List<bool>();
            Events.pauseChanged.AddListener(changes.Add, this);

            PauseMenu.OnPauseClicked();
            Player.Frame();
            // Game time stays frozen through a one second wait while paused. After Resume, at
            // least 0.9 s passes over the same wait.
            float paused = Time.time;
            Player.Wait(1f);
            Assert.Equal(paused, Time.time);
            Assert.True(PauseManager.IsPaused);

            Player.Click("PauseMenu(Clone)/Resume");
            Player.Wait(1f);
            Assert.True(Time.time > paused + 0.9f);
            Assert.False(Player.Find("PauseMenu(Clone)"));
            Assert.Equal(new[] { true, false }, changes);
        }

        [Fact]
        public void SubtitleOpensWithItsTextAndItsCloseCallbackRunsOnce()
        {
            int closes = 0, shown = 0;
            Events.dialogShown.AddListener(() => shown++, this);

            // Opening with true raises dialogShown once. The later call with false leaves the
            // count at 1.
            SubtitleManager.Instance.OpenWithText("Where were you last night?", true, () => closes++);
            Assert.Equal("Where were you last night?", Text("MainCanvas/Subtitles/Window/Text"));
            Assert.Equal(1, shown);

            // Across the dialog skip and a later cinematic skip, the close callback runs exactly
            // once.
            Events.dialogSkipped.Invoke();
            Assert.Null(Player.Find("MainCanvas/Subtitles/Window"));
            Events.cinematicSkipped.Invoke();
            Assert.Equal(1, closes);

            SubtitleManager.Instance.OpenWithText("Nowhere.", false);
            Assert.Equal(1, shown);
            Assert.True(SubtitleManager.Instance.IsOpened());
        }

        /// <summary>
        /// Builds parameters as a runtime ScriptableObject instance, not an asset, places the text
        /// in the up-right corner, and pops the card prefab from Resources.
        /// </summary>
        static TypewriterPopup OpenCard(string place, string date, string hour)
        {
            var parameters = ScriptableObject.CreateInstance<TypewriterParameters>();
            (parameters.place, parameters.date, parameters.hour) = (place, date, hour);
            parameters.displayMode = TypewriterParameters.DisplayMode.UpRight;
            TypewriterPopup card = PopupManager.PopWindow(Resources.Load<TypewriterPopup>("Popups/TypewriterPopup"));
            card.InitWithParameters(parameters, 5);
            return card;
        }

        [Fact]
        public void PrologueIntroTypesItsCardLineByLine_ThenTheCardCloses()
        {
            // After 0.3 s only a prefix of the first line, under 8 characters, has been typed into
            // DownLeft.
            GameStart.Instance.PlayGameIntro("test");
            Assert.True(Player.WaitUntil(() => Player.Find("TypewriterPopup(Clone)"), 5f));
            TypewriterPopup card = Player.Find("TypewriterPopup(Clone)").GetComponent<TypewriterPopup>();
            Player.Wait(0.3f);
            string typed = Text("TypewriterPopup(Clone)/DownLeft");
            Assert.True(typed.Length > 0 && typed.Length < 8 && "The Shop".StartsWith(typed), typed);

            // The three lines end up joined by newlines in DownLeft while UpRight stays empty. The
            // card survives 2.5 s more and is destroyed within the next 2 s.
            Assert.True(Player.WaitUntil(() => Text("TypewriterPopup(Clone)/DownLeft") == "The Shop\nThe first day\nOpening time", 4f));
            Assert.Equal("", Text("TypewriterPopup(Clone)/UpRight"));
            Player.Wait(2.5f);
            Assert.True(card);
            Assert.True(Player.WaitUntil(() => !card, 2f));
        }

        [Fact]
        public void SkippingTheCinematicRemovesTheCard()
        {
            TypewriterPopup card = OpenCard("Athens", "12 May", "10:00");
            Player.Wait(0.5f);
            // A cinematic skip destroys the card mid-typing and removes it from the stack.
            Events.cinematicSkipped.Invoke();
            Player.Frame();
            Assert.False(card);
            Assert.Empty(PopupManager.stack);
        }

        [Fact]
        public void SurveyButtonOpensTheSurveyPopupOnceTheWorldMapIsOpen()
        {
            // The survey button does nothing until worldMapOpened is raised. After that, the same
            // click puts a SurveyPopup under MainCanvas on top of the stack.
            Player.Click("MainCanvas/SurveyButton");
            Assert.Null(Player.Find("SurveyPopup(Clone)"));

            Events.worldMapOpened.Invoke();
            Player.Click("MainCanvas/SurveyButton");
            Assert.NotNull(Player.Find("MainCanvas/SurveyPopup(Clone)"));
            Assert.IsType<SurveyPopup>(PopupManager.stack.Last());
        }
    }
}
