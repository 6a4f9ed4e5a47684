/*
 * One tappable word slot. Init fills the word's text, colour and scale and leaves it hidden. Show
 * reveals it with a glow sweep and scrambled text. A tap, or a timeout for bad words, then reports
 * back to the window. Init rebuilds onTap and onVanish so each instance calls the window that
 * created it. OnEnable adds the local tap feedback and the completion listener, and OnDisable
 * drops the events and the vanish timer, so both run again whenever Show reactivates the object.
 */
using System.Collections;
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using static ELRENOR.Localization;

namespace ALSATO.MiniGames.MentalPalace
{
    public class WordPosition : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent onTap;
        public UnityEvent onVanish;

        public bool IsGood { get; private set; }

        [Space]
        [SerializeField] private float wordRevealTime = 0.5f;
        [SerializeField] private float glowRevealTime = 0.5f;
        [SerializeField] private Ease wordRevealEase = Ease.Linear;

        private TextMeshProUGUI wordText;
        [SerializeField] private RectTransform glowRect;
        [SerializeField] private CanvasGroup glowGroup;
        [HideInInspector] public Word currentWord;
        [Space]
        [SerializeField] private GenericButton genericButton;
        [SerializeField] private GameObject scoreText;

        private Coroutine vanishRoutine;
        private float vanishTime;
        private string localizedText;

        /// <summary>
        /// Runs on instantiation and again in Show. Init clears onTap after the first run, so OnTap
        /// is attached by the reactivation in Show, after the window's listener.
        /// </summary>
        private void OnEnable()
        {
            Events.miniGameCompleted.AddListener(OnMiniGameCompleted, this);
            onTap.AddListener(OnTap);
        }

        private void OnDisable()
        {
            this.DestroyCoroutine(ref vanishRoutine);
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        /// <summary>
        /// On minigame completion, running timers stop and the word vanishes after a random 0–0.2
        /// s. Good words have no onVanish listeners, so only bad words report back.
        /// </summary>
        private void OnMiniGameCompleted(MiniGame arg0)
        {
            StopAllCoroutines();
            StartCoroutine(VanishCoroutine(Random.Range(0, 0.2f)));
        }

        public void Init(Word word, bool isGood, MentalPalaceMinigameWindow window)
        {
            currentWord = word;
            IsGood = isGood;
            // The text component is looked up once and cached.
            wordText = wordText ? wordText : GetComponentInChildren<TextMeshProUGUI>(true);
            localizedText = Localize(word.text);
            wordText.SetText(localizedText);
            // The scale is multiplied rather than set, so it must start at one; a font scale of
            // 1.3 then gives 1.3.
            transform.localScale *= word.importance.textFontScale;
            var c = isGood ? window.currentPreset.goodWords.color : window.currentPreset.badWords.color;
            // Only the preset colour's RGB is taken, and the text keeps its own alpha.
            c.a = wordText.color.a;
            wordText.color = c;
            wordText.transform.parent.Reset();
            onTap.RemoveAllListeners();
            onTap.AddListener(() => { window.OnPositionTapped(this); });
            this.DestroyCoroutine(ref vanishRoutine);
            onVanish.RemoveAllListeners();
            if (!isGood)
            {
                // Only bad words time out. disappearanceTimeRange.Value is in milliseconds, so
                // 2500 gives 2.5 s.
                vanishTime = window.currentPreset.disappearanceTimeRange.Value / 1000f;
                onVanish.AddListener(() =>
                {
                    window.OnBadPositionVanish(this);
                });
            }
            // The word is left inactive so the window decides through Show when it appears.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Activation runs OnEnable again. The vanish countdown starts only here, so the wait
        /// before the reveal does not shorten a bad word's time.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            StartCoroutine(ScrambleCoroutine());
            if (!IsGood)
            {
                vanishRoutine = StartCoroutine(VanishCoroutine(vanishTime));
            }
        }

        private IEnumerator VanishCoroutine(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            onVanish.Invoke();
        }

        /// <summary>
        /// The vanish timer is cancelled first, so a tapped bad word is not also reported as
        /// vanished. onTap is then fired and cleared, so later taps do nothing.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            this.DestroyCoroutine(ref vanishRoutine);
            onTap?.Invoke();
            onTap?.RemoveAllListeners();
            genericButton.OnPointerUp(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            genericButton.OnPointerDown(eventData);
        }

        private IEnumerator ScrambleCoroutine()
        {
            yield return null; // We need to wait for rect transform to compute its dimensions
            Scramble();
        }

        /// <summary>
        /// The glow starts at the text's left edge and travels one text width; a width of 200 runs
        /// from -100 to 100. Meanwhile the text is revealed with a lowercase scramble over
        /// wordRevealTime.
        /// </summary>
        private void Scramble()
        {
            glowRect.gameObject.SetActive(true);
            glowGroup.DOFade(1, 0.2f);

            var initialGlowPosition = new Vector3(-wordText.rectTransform.rect.width / 2, 0, 0);
            glowRect.anchoredPosition = initialGlowPosition;
            var finalPosition = initialGlowPosition.x + wordText.rectTransform.rect.width;
            glowRect.DOLocalMoveX(finalPosition, glowRevealTime)
                .SetEase(wordRevealEase).OnComplete(() =>
                {
                    glowGroup.DOFade(0, 0.2f);
                });
           
            wordText.DOText(localizedText, wordRevealTime, false, ScrambleMode.Lowercase).SetEase(wordRevealEase);
            wordText.transform.DOPunchScale(Vector3.one * 0.2f, 0.3f);
            // The integer Range excludes 5, so it yields 0–4 and one word in five turns italic.
            if (Random.Range(0, 5) == 1) wordText.fontStyle = FontStyles.Italic;
        }

        /// <summary>
        /// Shows the score text offset by a random point within a 150-unit circle.
        /// </summary>
        private void OnTap()
        {
            if(scoreText)
            {
                scoreText.SetActive(true);
                RectTransform textRect = scoreText.GetComponent<RectTransform>();
                Vector2 randomCircle = Random.insideUnitCircle;
                Vector2 textPos = textRect.anchoredPosition;
                textPos.x += randomCircle.x * 150;
                textPos.y += randomCircle.y * 150;
                textRect.anchoredPosition = textPos;
            }
        }
    }
}
