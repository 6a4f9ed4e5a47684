/*
 * Sets screen resolutions wider and narrower than the game's ratio, then checks how the level
 * camera, its bars camera and the canvases adapt. It also checks that taps at the computed screen
 * points reach their buttons. Each case runs ToggleRatio twice: after the first run the forced
 * layout is unchanged, and after the second the camera is freed to the whole screen.
 */
using ALSATO;
using ALSATO.LevelScheduling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests : PlayerTest
    {
        static Camera CameraAt(string path) => Player.Find(path).GetComponent<Camera>();

        /// <summary>
        /// Reads the size of the object's RectTransform rect, in its canvas units.
        /// </summary>
        static Vector2 Size(string path) => ((RectTransform)Player.Find(path).transform).rect.size;

        [Fact]
        public void WideScreen_TheLevelsCameraIsPillarboxedToMaxRatio_ToggleRatioFreesAndForcesIt()
        {
            // At 2400 by 1000, the camera is cut to 16:9 of the height, 1000 × 16 / 9 ≈ 1777.8
            // pixels wide. It is centred with (2400 − 1777.8) / 2 ≈ 311 pixels on each side, where
            // the bars camera draws, and the mini game canvas is 1920 wide.
            Screen.SetResolution(2400, 1000, true);
            StartLevel(1);
            Player.Wait(0.5f);
            Camera camera = CameraAt("Main Camera");
            Assert.InRange(camera.pixelWidth, 1777, 1778);
            Assert.Equal(311f, camera.pixelRect.x, 0);
            Assert.True(CameraAt("Main Camera/Bars").enabled);
            Assert.Equal(1920f, Size("MiniGameCanvas").x, 0);

            CheatManager.Run("ToggleRatio");
            Assert.InRange(camera.pixelWidth, 1777, 1778);
            CheatManager.Run("ToggleRatio");
            // Freed, the camera covers the whole screen, the bars camera is off, and the mini game
            // canvas widens to 2592, which is 1080 × 2.4, the screen's ratio.
            Assert.Equal(new Rect(0, 0, 1, 1), camera.rect);
            Assert.False(CameraAt("Main Camera/Bars").enabled);
            Assert.Equal(2592f, Size("MiniGameCanvas").x, 0);
        }

        [Fact]
        public void NarrowScreen_TheMainCanvasAndTheGameBarMatchTheScreensWidth_ATapOnPauseAnswers_AndTheCameraZoomsOut()
        {
            // At 1440 by 1080 (4:3) the main canvas is 1920 by 1440, keeping the width at 1920,
            // and the camera's orthographic size becomes 7.2.
            Screen.SetResolution(1440, 1080, true);
            StartLevel(1);
            Player.Wait(0.5f);
            Assert.Equal(new Vector2(1920, 1440), Size("MainCanvas"));
            Assert.Equal(new Rect(0, 0, 1, 1), CameraAt("Main Camera").rect);
            Assert.Equal(7.2f, CameraAt("Main Camera").orthographicSize);
            Player.WaitUntil(() => LevelScheduler.Instance.IsInGamePlay());
            Vector2 pause = Player.ScreenPoint(Player.Find("GameBar/Pause"));
            // The pause button is expected 60 pixels from the right edge and 180 from the top.
            Assert.Equal(new Vector2(1380, 900), pause);
            Player.Tap(pause);
            Assert.NotNull(Player.Find("MainCanvas/PauseMenu(Clone)"));
            CheatManager.Run("ToggleRatio");
            CheatManager.Run("ToggleRatio");
            Assert.Equal(new Vector2(1440, 1080), Size("MainCanvas")); // freed, it matches the screen's height
        }

        [Fact]
        public void NarrowScreen_TheShopAndTheTrayMatchTheScreensWidth_ATapOnPlayStartsTheShift()
        {
            Screen.SetResolution(1440, 1080, true);
            StartLevel(2, false);
            Player.Wait(0.5f);
            // The tray's day label and the shop's Play button are checked at fixed pixel points
            // before Play is tapped there.
            Assert.Equal(new Vector2(1365, 180), Player.ScreenPoint(Player.Find("Tray/Day")));
            Vector2 play = Player.ScreenPoint(Player.Find("Shop/Play"));
            Assert.Equal(new Vector2(1320, 210), play);
            Player.Tap(play);
            Assert.True(Player.WaitUntil(() => LevelScheduler.Instance.IsInGamePlay()));
        }

        [Fact]
        public void NarrowScreen_TheMapsCornerButtonStaysInItsCorner_ATapAnswers()
        {
            Screen.SetResolution(1440, 1080, true);
            // Saves the intro-played flag in the current profile before the main scene loads.
            ELRENOR.PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            Player.LoadScene(1);
            Player.Wait(0.5f);
            Player.Click("MainMenuWindow(Clone)/Play");
            Player.Wait(0.5f);
            Vector2 intro = Player.ScreenPoint(Player.Find("WorldMapCanvas/PlayIntroButton"));
            // The corner button is expected 120 pixels from both the right and top edges, and a
            // tap on it opens a dialog.
            Assert.Equal(new Vector2(1320, 960), intro);
            Player.Tap(intro);
            Assert.NotNull(Player.Find("MainCanvas/DialogPopup(Clone)"));
        }
    }
}
