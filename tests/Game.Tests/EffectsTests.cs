/*
 * Drives effect components frame by frame and reads back what they render. The checks cover the
 * emission a pointed button gets through its property block, the tint of its error blink, the
 * frames of a map spritesheet animation, the timer of a mini-game top bar and the flight of an
 * objective particle. Each test sets up a scene through the PlayerTest helpers, advances with
 * Player.Wait or Player.Frame, and then checks values at fixed points of the effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EffectsTests : PlayerTest
    {
        /// <summary>
        /// Reads _Emission from the renderer's property block, so only a value set through a block
        /// on this renderer is seen; a block without it gives 0.
        /// </summary>
        internal static float Emission(Renderer r)
        {
            var block = new MaterialPropertyBlock();
            r.GetPropertyBlock(block);
            return block.GetFloat(Shader.PropertyToID("_Emission"));
        }

        [Fact]
        public void PointedButton_FadesItsHighlightInAndOut_ErrorBlinkTintsItForItsBlinks()
        {
            OpenMainFrameWithoutMenu();
            GameObject go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/GameButton"));
            var sprite = go.GetComponent<SpriteRenderer>();
            Player.Frame();
            Player.Click(go);
            Player.Wait(0.1f);
            // Highlight fade: 0.1 s after the click the emission is part way up, by 0.4 s it holds
            // the full 0.6, and 0.4 s after a tap elsewhere it is back at 0.
            Assert.InRange(Emission(sprite), 0.2f, 0.5f);
            Player.Wait(0.3f);
            Assert.Equal(0.6f, Emission(sprite));
            Player.Tap(new Vector2(100, 100));
            Player.Wait(0.4f);
            Assert.Equal(0f, Emission(sprite));

            go.GetComponent<SimpleInstancedMaterialControl>().ErrorBlink();
            int reds = 0;
            bool wasRed = false;
            // Counts the frames where the colour turns pure red after not being red, so one long
            // red stretch counts once. Over 36 frames that must happen exactly twice, and the
            // sprite must end with its green back near 1.
            for (int i = 0; i < 36; i++)
            {
                Player.Frame();
                bool red = sprite.color == Color.red;
                reds += red && !wasRed ? 1 : 0;
                wasRed = red;
            }
            Assert.Equal(2, reds);
            Assert.True(sprite.color.g > 0.99f);

            // A highlight stopped while faded in leaves later highlight blinks free to show.
            var control = go.GetComponent<SimpleInstancedMaterialControl>();
            Player.Click(go);
            control.StopHighlight();
            control.HighlightBlink();
            Player.Wait(0.2f);
            Assert.True(Emission(sprite) > 0f);
        }

        [Fact]
        public void StarWonOnTheMap_ItsSpritesheetEffectShowsEachFrameInTurn_AndLoops()
        {
            ELRENOR.PlayerData.SaveInt(ALSATO.GameStart.PLAYED_INTRO_KEY, 1);
            Player.LoadScene(1);
            Player.Wait(0.5f);
            ALSATO.ScoreSystem.SaveLevelResult(Resources.Load<ALSATO.Level>("Levels/Level1"), new ALSATO.ScoreSystem.LevelResult { starsReached = 1, finished = true });
            ALSATO.LevelsManifest.LoadWorldMap();
            Assert.True(Player.WaitUntil(() => Player.Find("Day1/SpritesheetAnimation(Clone)"), 3f));
            var image = Player.Find("Day1/SpritesheetAnimation(Clone)").GetComponent<Image>();
            string frames = "";
            // Appends a sprite name only when it differs from the last one appended, so each run
            // of equal frames gives one entry. "frame_0 frame_1 frame_2 frame_0" shows the three
            // frames in order followed by a wrap back to the first.
            for (int i = 0; i < 20; i++)
            {
                Player.Frame();
                string frame = image.overrideSprite?.name;
                frames += frame != null && !frames.EndsWith(frame + " ") ? frame + " " : "";
            }
            Assert.StartsWith("frame_0 frame_1 frame_2 frame_0", frames);
        }

        [Fact]
        public void RJTopBar_StartsTheTimerWhenItsGameBegins_AfterItsOpening()
        {
            OpenMainFrameWithoutMenu();
            Resources.Load<ALSATO.MiniGame>("MiniGames/ObjectAnalyze/ObjectAnalyze").Tutorial = false;
            ALSATO.CheatManager.Run("CheatLaunchMiniGame", "ObjectAnalyze");
            Player.Frame();
            var window = Object.FindObjectOfType<ALSATO.MiniGames.MiniGameWindow>();
            // Time left is read right after launch. It must not move during the bar's 0.3 s
            // opening, and 0.5 s later hasInit is set and it has fallen by between 200 and 400.
            int left = window.GetTimeLeft();
            Player.Wait(0.3f);
            Assert.False(window.topBar.beginMinigame);
            Assert.Equal(left, window.GetTimeLeft());
            Player.Wait(0.5f);
            Assert.True(window.topBar.hasInit);
            Assert.InRange(window.GetTimeLeft(), left - 400, left - 200);
        }

        [Fact]
        public void ObjectiveCardParticle_FliesOnScreenFromTheCardToItsObjective_ThenOpensIt()
        {
            int opened = 0;
            ELRENOR.GameEventSystem.Events.openObjective.AddListener(() => opened++, this);
            StartLevel(2);
            ALSATO.VFXScalingParticle particle = null;
            // The assignment inside the lambda keeps the found particle for the later checks; the
            // UnityEngine.Object conversion to bool turns "not found yet" into false.
            Assert.True(Player.WaitUntil(() => particle = Object.FindObjectOfType<ALSATO.VFXScalingParticle>(), 10f));
            Vector2 Seen() => Camera.main.WorldToScreenPoint(particle.transform.position);
            Assert.Equal((Vector2)Player.Find("GameBar/Objectives/Card1").transform.position, Seen());
            var objective = Player.Find("Objectives/Level2/Guest").GetComponent<ALSATO.BaseObjective>();
            // Until openObjective fires, within 300 frames, the particle must stay active and
            // inside the screen every frame. Afterwards it rests on the objective's vfx point and
            // is deactivated.
            for (int frame = 0; opened == 0; frame++)
            {
                Assert.True(frame < 300);
                Assert.InRange(Seen().x, 0, Screen.width);
                Assert.InRange(Seen().y, 0, Screen.height);
                Assert.True(particle.gameObject.activeSelf);
                Player.Frame();
            }
            Assert.Equal(objective.vfxPoint.ScreenPosition, (Vector2)particle.transform.position);
            Assert.False(particle.gameObject.activeSelf);
            ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
        }
    }
}
