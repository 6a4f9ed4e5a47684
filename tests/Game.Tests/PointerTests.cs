/*
 * Drives clicks, taps and drags through the test player onto world-space GameButton copies and
 * onto in-level UI, checking which object receives each pointer event. The loading screen is shown
 * to absorb clicks while it is open. The pointer is shown to choose an object marked
 * overridePriority over a nearer one, and the nearest object otherwise. A press that is dragged
 * off its object ends without a click.
 */
using System;
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PointerTests : PlayerTest
    {
        /// <summary>
        /// Spawns a copy of the GameButton prefab at a world position and gives it a name that
        /// Player.Click can find; callers wait one frame before clicking it.
        /// </summary>
        GameObject Button(string name, Vector3 position)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GameButton"), position, Quaternion.identity);
            go.name = name;
            return go;
        }

        [Fact]
        public void ClickOnAWorldButton_FiresItsClick_TheLoadingBlockerStopsIt()
        {
            OpenMainFrameWithoutMenu();
            GameObject go = Button("Counter", Vector3.zero);
            Player.Frame();
            int clicks = 0;
            // gameButtonClicked is shared by every game button, so only clicks reported for this
            // object are counted.
            GameEventSystem.Events.gameButtonClicked.AddListener(b => clicks += b.gameObject == go ? 1 : 0, this);
            Player.Click("Counter");
            Assert.Equal(1, clicks);
            // The click is also expected to play a clip named click on some AudioSource.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "click");

            // While the loading screen is requested open, the same click is absorbed; once it is
            // closed, the next click gets through.
            GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
            Player.Click("Counter");
            Assert.Equal(1, clicks);
            GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
            Player.Click("Counter");
            Assert.Equal(2, clicks);
            Player.Wait(0.5f); // lets the loading screen's fade end: PopupManager keeps it across scenes
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        [Fact]
        public void Pointer_PicksPriorityThenNearest_ClicksOnlyWhatWasPressedAndReleasedOn()
        {
            OpenMainFrameWithoutMenu();
            // Back sits at z 1 and Front at z 0, half a unit to its side. A click aimed at Back
            // therefore lands on Front, the nearer object, as the first log shows.
            Pointable back = Button("Back", new Vector3(0, 0, 1)).GetComponent<Pointable>();
            Pointable front = Button("Front", new Vector3(0.5f, 0, 0)).GetComponent<Pointable>();
            Player.Frame();
            string log = "";
            foreach (Pointable p in new[] { back, front })
            {
                p.OnPointerEnter.AddListener(() => log += p.name + " enter;");
                p.OnPointerExit.AddListener(() => log += p.name + " exit;");
                p.OnPointerClicked.AddListener(() => log += p.name + " click;");
            }
            Player.Click(back.gameObject);
            Assert.Equal("Front enter;Front click;", log);

            // With overridePriority set, Back wins over the nearer Front: Front gets its exit
            // before Back gets its enter and click.
            back.overridePriority = true;
            Player.Click(back.gameObject);
            Assert.Equal("Front enter;Front click;Front exit;Back enter;Back click;", log);

            log = "";
            // A press on Back dragged 100 pixels away gives only an exit and no click, and Back is
            // no longer pressed afterwards.
            Player.Drag(back.gameObject, new Vector2(100, 100));
            Assert.Equal("Back exit;", log);
            Assert.False(back.isPressed);

            // With Back disabled, adding Front by hand is expected to throw an Exception.
            back.enabled = false;
            Assert.Throws<Exception>(() => PointerManager.AddPointableObject(front));
            Player.Click(back.gameObject);
            // With Back disabled the click goes to Front again; the log still starts with Back's
            // earlier exit because it was not cleared.
            Assert.Equal("Back exit;Front enter;Front click;", log);
        }

        [Fact]
        public void ATapOnAMiniGameReachesItOnly_NeitherTheClosedObjectiveCardsNorTheStationBeneath()
        {
            // Level 2 is started with its shop skipped, the base class's default.
            StartLevel(2);
            Player.Wait(5f); // the shift is on: the objectives' cards stand in the middle of the game bar's canvas
            int clicks = 0;
            GameEventSystem.Events.gameButtonClicked.AddListener(b => clicks++, this);
            // The cheat opens the ColdReading mini game over the shift, and the taps below go to
            // its element markers.
            CheatManager.Run("CheatLaunchMiniGame", "ColdReading");
            Player.Wait(0.6f);
            // The tutorial's markers: the second lies over the cards' place and the massage table.
            for (int i = 0; i < 3; i++)
            {
                // Each tap aims at the screen point of the current element marker; three taps
                // finish the mini game and close its window.
                Player.Tap(Player.ScreenPoint(Player.Find("MiniGameCanvas/ColdReadingWindow(Clone)/CharacterPosition/Elements/ElementPosition(Clone)")));
                Player.Wait(0.6f);
            }
            Assert.Null(Player.Find("MiniGameCanvas/ColdReadingWindow(Clone)"));
            // No game button click was raised, so neither the objective cards nor the station
            // under the markers took any of the taps.
            Assert.Equal(0, clicks);
            GameEventSystem.UnregisterFromAllEvents(this);
        }
    }
}
