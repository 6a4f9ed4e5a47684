/*
 * Shows the splashes that SplashScreenParameters lists, each for its duration over the configured background; a tap
 * skips the current one when tapping is allowed. Once they are done it hides its canvas and runs LoadFirstScene,
 * which by default loads the scene after the splash scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ELRENOR
{
    public class SplashscreenManager : MonoBehaviour
    {
        public bool disableSDKs;

        [SerializeField]
        protected Canvas _canvas;
        [SerializeField]
        Image _background;
        [SerializeField]
        Image _splashImage;

        /// <summary>
        /// The splashes start only when something calls this; nothing here starts them on its own.
        /// </summary>
        public void StartDisplayingSplashes() => StartCoroutine(DisplaySplashes());

        IEnumerator DisplaySplashes()
        {
            SplashScreenParameters parameters = AutoSingleton<SplashScreenParameters>.Instance;
            _canvas.enabled = true;
            if (parameters.backgroundType == SplashScreenParameters.eSplashScreenBackgroundType.sprite)
            {
                _background.sprite = parameters.backgroundSprite;
                // White leaves the sprite untinted; in colour mode the sprite is cleared so the
                // image shows the plain colour.
                _background.color = Color.white;
            }
            else
            {
                _background.sprite = null;
                _background.color = parameters.backgroundColor;
            }

            foreach (SplashScreenParameters.Splash splash in parameters.splashs)
            {
                // A video splash is only logged and skipped at once, with no wait for its
                // duration.
                if (!string.IsNullOrEmpty(splash.video))
                {
                    Debug.Log("Splash video " + splash.video);
                    continue;
                }
                _splashImage.gameObject.SetActive(true);
                _splashImage.sprite = splash.sprite;
                _splashImage.preserveAspect = splash.imageMode == SplashScreenParameters.eSplashScreenImageMode.centered;
                // A zoom of zero or less falls back to 1, so the image is never scaled to nothing
                // or flipped.
                _splashImage.transform.localScale = Vector3.one * (splash.zoom > 0f ? splash.zoom : 1f);
                if (splash.imageMode == SplashScreenParameters.eSplashScreenImageMode.centered)
                {
                    _splashImage.SetNativeSize();
                }
                else
                {
                    // Full-screen mode sizes the image to the canvas's own size instead of the
                    // sprite's.
                    _splashImage.rectTransform.sizeDelta = _canvas.GetComponent<RectTransform>().sizeDelta;
                }

                // The wait is measured in scaled game time; because the yield comes first, every
                // image splash stays at least one frame, even with a duration of 0.
                for (float end = Time.time + splash.duration; Time.time < end;)
                {
                    yield return null;
                    // The tap is checked after each frame's yield, so a tap on the frame a splash
                    // appears already skips it.
                    if (parameters.canTapToSkip && Input.GetMouseButtonDown(0))
                    {
                        break;
                    }
                }
                _splashImage.gameObject.SetActive(false);
            }

            // The canvas is hidden before the next scene loads, so no splash stays on screen.
            _canvas.enabled = false;
            yield return LoadFirstScene();
        }

        protected virtual IEnumerator LoadFirstScene()
        {
            // The next scene is the one after the active scene in the build order: with the splash
            // scene at build index 0, scene 1 loads.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            yield break;
        }
    }
}
