/*
 * Runs a timed word-tapping game. Words are placed in the child slots of a named UI holder,
 * revealed one by one, and replaced after each tap or vanish. The window keeps pools of available
 * words and free slots, and an InUse record tracks which slot holds which word so that refills
 * skip words already shown. The play animator state starts Play; DecreaseTime then opens the clock
 * and UpdateTimeLeft counts down. Running out of time fires the victory trigger rather than a
 * failure, and the score is the number of good taps times the preset's per-word score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ALSATO;
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;
using ELRENOR.VFX;
using TMPro;
using TMPro.SpriteAssetUtilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static DG.Tweening.DOTweenModuleUI;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace ALSATO.MiniGames.MentalPalace
{
    public class MentalPalaceMinigameWindow : Minigame_CloneCharacter
    {
        [HideInInspector] public MentalPalaceMinigamePreset currentPreset;
        
        [SerializeField] private WordImportance[] importances;
        [SerializeField] private Image timerImage;
        [SerializeField] private WordPosition goodWordPrefab;
        [SerializeField] private WordPosition badWordPrefab;
        [SerializeField] private float delayBeforeStartingTime = 0.5f;
        [SerializeField] private float maxZoomCameraSize;
        [SerializeField, FormerlySerializedAs("heartPrefab")] private VFXScalingParticle refillFxPrefab;
        [SerializeField, FormerlySerializedAs("heartToSpawnOnTap")] private int refillFXCountToSpawnOnTap = 10;
        [SerializeField, FormerlySerializedAs("heartSpawnInterval")] private int refillInterval = 50;
        [SerializeField, FormerlySerializedAs("heartSpawnDuration")] private int refillDuration = 750;
        [SerializeField] private RectTransform jackieHeadTransform;

        private List<Word> goodWords;
        private List<Word> badWords;
        private List<Word> availableGoodWords;
        private List<Word> availableBadWords;
        private List<Transform> availablePositions;

        private Vector3 initialCameraPosition;
        private float initialCameraSize;
        [SerializeField] private Camera characterCamera;

        private InUse inUse;
        private int goodWordsTappedCount = 0;

        private float duration;
        private float currentZoom;
        private Transform heroTransform;

        private int suspendedTime;

        [SerializeField] private Image blurredImage;
        [SerializeField] private RectTransform shakeRectTransform;
        [SerializeField] private CanvasGroup clockCanvasGroup;

        [Header("OPENING")]
        [SerializeField] private float scaleOpeningDuration = 0.2f;
        [SerializeField] private AnimationCurve scaleOpeningCurve;

        [Space]
        [Header("GOOD WORD FEEDBACK")]
        [SerializeField] private RectTransform rawImageRect;
        [SerializeField] private float loopShakeDuration = 0.2f;
        [SerializeField] private float loopShakeStrength = 1.5f;

        [SerializeField] private RawImage rawImage;
        [SerializeField] private float heroBlinkValue = 0.3f;
        [SerializeField] private float heroBlinkDuration = 0.3f;
        [SerializeField] private float sizePunchDuration = 0.2f;
        [SerializeField] private float sizePunchStrength = 1.5f;
        [SerializeField] private AnimationCurve heroBlinkCurve;

        [Header("BAD WORD FEEDBACK")]
        [SerializeField] private Transform heroPosition;
        [SerializeField] private Color heroBlinkErrorColor = Color.red;
        [SerializeField] private float heroShakeStrength = 5f;
        [SerializeField] private float heroShakeDuration = 0.5f;

        [Header("VICTORY")]
        [SerializeField] private ParticleSystem vfxLetters;

        private static readonly int victoryID = Animator.StringToHash("victory");
        private DG.Tweening.Tween punchRawImageTween;

        public override Type PresetType => typeof(MentalPalaceMinigamePreset);

        /// <summary>
        /// The countdown is skipped once updates are stopped or while the static
        /// moreTimeForMinigames flag is set.
        /// </summary>
        protected override void Update()
        {
            if (stopUpdate || MiniGameWindow.moreTimeForMinigames)
                return;
            UpdateTimeLeftByFrame();
        }

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            this.currentPreset = BaseInit<MentalPalaceMinigamePreset, MentalPalaceMinigameState, MentalPalaceMinigameWindow>(owner, customer, preset);
            // hasInit stays false until DecreaseTime sets it, and UpdateTimeLeft ignores time
            // until then, so the clock stands still during the opening delay.
            topBar.hasInit = false;
            topBar.beginMinigame = true;

            // Word slots are the direct children of the transform that the preset names; without
            // that transform, nothing else is set up.
            var uiHolder = transform.FindRecursive(currentPreset.wordPositionsParent);
            if (!uiHolder)
            {
                Debug.LogError("Can't find " + currentPreset.wordPositionsParent);
                return;
            }

            var positions = new List<Transform>(uiHolder.childCount);
            for (int i = 0; i < uiHolder.childCount; i++)
            {
                positions.Add(uiHolder.GetChild(i));
            }

            // Each starting word needs its own slot, so 3 good and 2 bad starting words need at
            // least 5 children; a shortfall is only logged.
            var nbWords = currentPreset.goodWords.startingCount + currentPreset.badWords.startingCount;
            if (positions.Count < nbWords)
            {
                Debug.LogError("Not enough positions defined in " + currentPreset.wordPositionsParent + " in preset " + currentPreset.name, currentPreset);
            }

            goodWords = currentPreset.goodWords.CreateWordsList(importances);
            badWords = currentPreset.badWords.CreateWordsList(importances);

            // The available lists start as full copies and shrink as words are placed, while
            // goodWords and badWords stay whole so Refill can rebuild from them.
            availableGoodWords = new List<Word>(goodWords);
            availableBadWords = new List<Word>(badWords);
            availablePositions = positions.ToList();
            goodWordsTappedCount = 0;

            inUse = new InUse(nbWords);

            // Placed words are created inactive, and Play reveals them later.
            InitWords(availableGoodWords, currentPreset.goodWords.startingCount);
            InitWords(availableBadWords, currentPreset.badWords.startingCount);
            CloneCharacter();

            // Opening effects: the blur radius tweens from 0 to 4 over one second, the shake loops
            // forever (-1 loops), and the character image starts enlarged and eases down to unit
            // scale.
            blurredImage.material.SetFloat("_Radius", 0);
            blurredImage.material.DOFloat(4, "_Radius", 1);
            shakeRectTransform
                .DOShakeAnchorPos(loopShakeDuration, loopShakeStrength)
                .SetLoops(-1); 
            rawImageRect.localScale = Vector3.one * 1.4158f;
            rawImageRect
                .DOScale(Vector3.one, scaleOpeningDuration)
                .SetEase(scaleOpeningCurve);

            // The clock stays hidden until DecreaseTime fades it in.
            clockCanvasGroup.alpha = 0;
        }

        /// <summary>
        /// Reveals the starting words in random order with a preset wait before each.
        /// appearanceTimeRange.Value is read in milliseconds and read again for each word, so 800
        /// means 0.8 s.
        /// </summary>
        public IEnumerator Play()
        {
            // Play works on a copy, so removing revealed slots leaves the InUse record untouched.
            var toShow = inUse.GetACopyOfTransforms();
            // The clock delay runs alongside the reveals, not after them.
            StartCoroutine(DecreaseTime());

            while (toShow.Any())
            {
                yield return new WaitForSecondsRealtime(currentPreset.appearanceTimeRange.Value / 1000f);
                toShow.RemoveRandomElement().GetComponentInChildren<WordPosition>(true).Show();
            }
        }

        /// <summary>
        /// Waits delayBeforeStartingTime in scaled time. It then lets UpdateTimeLeft count and
        /// fades and punches the clock into view.
        /// </summary>
        private IEnumerator DecreaseTime()
        {
            yield return new WaitForSeconds(delayBeforeStartingTime);
            topBar.hasInit = true;
            clockCanvasGroup.DOFade(1, 0.25f);
            clockCanvasGroup.transform.DOPunchScale(Vector3.one * 0.1f, 0.25f);
        }

        /// <summary>
        /// Places count words from the given pool, each in a random free slot.
        /// </summary>
        private void InitWords(List<Word> words, int count)
        {
            for (int i = 0; i < count; i++)
            {
                InitPosition(words);
            }
        }

        /// <summary>
        /// Called from a word's tap listener. Good words add to the score and flash the hero. Bad
        /// words flash the hero red, shake it and cost time by the preset ratio. Either way, the
        /// slot is refilled after the respawn delay.
        /// </summary>
        public void OnPositionTapped(WordPosition position)
        {
            if (position.IsGood)
            {
                BlinkHero(false);
                PunchCamera();
                goodWordsTappedCount++;
                OnGameCorrect();
            }
            else
            {
                BlinkHero(true);
                ShakeCamera();
                OnGameIncorrect();
                LooseTime(currentPreset.looseTimeRatio);
            }

            StartCoroutine(RespawnWord(position));
        }

        private IEnumerator RespawnWord(WordPosition wordPosition)
        {
            // The slot and the word are read before the wait, because they are the keys released
            // from InUse afterwards.
            var parent = wordPosition.transform.parent;
            var word = wordPosition.currentWord;
            yield return new WaitForSecondsRealtime(currentPreset.respawnTime.Value / 1000f);
            // Pools are refilled while the old word is still marked in use, so Refill skips it.
            // For example, with 5 good words of which 2 are shown, an empty good pool gets back
            // the 3 unshown ones.
            if (!availableGoodWords.Any())
            {
                Refill(goodWords, availableGoodWords);
            }

            if (!availableBadWords.Any())
            {
                Refill(badWords, availableBadWords);
            }

            // The freed slot rejoins the pool before a slot is picked, so the new word may land
            // back in the same slot.
            availablePositions.Add(parent);
            inUse.Remove(parent, word);

            // With goodWordRespawnProbability 0.7, a roll of 0.5 picks a good word and a roll of
            // 0.8 picks a bad one. If the chosen pool is empty, nothing spawns and the slot stays
            // free.
            var nextWordList = Random.value < currentPreset.goodWordRespawnProbability ? availableGoodWords : availableBadWords;
            if (nextWordList.Any())
            {
                var position = InitPosition(nextWordList);
                if (position)
                    position.Show();
            }
        }

        /// <summary>
        /// Takes a word and a free slot out of their pools, clears whatever the slot held and
        /// spawns the matching prefab. It returns null once updates stop, so no words appear after
        /// time is up.
        /// </summary>
        private WordPosition InitPosition(List<Word> words)
        {
            if (stopUpdate)
                return null;
            var word = words.RemoveRandomElement();
            var position = availablePositions.RemoveRandomElement();
            position.DestroyAllChildren();

            // The prefab is chosen by list identity, so a good word is placed only when
            // availableGoodWords itself is passed in.
            var wordPosition = Instantiate(words == availableGoodWords ? goodWordPrefab : badWordPrefab, position);
            // The transform is reset before Init because Init multiplies the local scale by the
            // word's font scale.
            wordPosition.transform.Reset();
            inUse.Add(position, word);

            wordPosition.Init(word, words == availableGoodWords, this);
            return wordPosition;
        }

        /// <summary>
        /// Adds back every word of the full list that is not currently shown. Words already in
        /// toRefill would be added a second time, so the callers refill only empty pools.
        /// </summary>
        private void Refill(List<Word> from, List<Word> toRefill)
        {
            toRefill.AddRange(from.Where(word => !inUse.Uses(word)));
        }

        /// <summary>
        /// Called when a bad word's vanish timer ends; the word is respawned like a tapped word,
        /// without scoring or time loss.
        /// </summary>
        public void OnBadPositionVanish(WordPosition position)
        {
            StartCoroutine(RespawnWord(position));
        }

        /// <summary>
        /// Each flash first resets the material to white. Errors also tint toward
        /// heroBlinkErrorColor and use half the emission over twice the time: with value 0.3 and
        /// duration 0.3, an error tweens emission to 0.15 over 0.6 s and a good tap to 0.3 over 0.3
        /// s.
        /// </summary>
        private void BlinkHero(bool error)
        {
            rawImage.material.color = Color.white;
            if(error)
                rawImage.material.DOColor(heroBlinkErrorColor, heroBlinkDuration)
                   .SetEase(heroBlinkCurve);
            rawImage.material.DOFloat(heroBlinkValue * (error ? 0.5f : 1), "_Emission", heroBlinkDuration * (error ? 2 : 1))
               .SetEase(heroBlinkCurve);
        }

        /// <summary>
        /// Punch and shake share one tween handle. Completing the previous tween jumps it to its
        /// end, so the effects never stack. The orthographic size tweens to sizePunchStrength as an
        /// absolute value.
        /// </summary>
        private void PunchCamera()
        {
            punchRawImageTween?.Complete();
            punchRawImageTween = characterCamera.DOOrthoSize(sizePunchStrength, sizePunchDuration)
                .SetEase(heroBlinkCurve);
        }

        /// <summary>
        /// Shakes the hero transform rather than the camera, through the same shared tween handle.
        /// </summary>
        private void ShakeCamera()
        {
            punchRawImageTween?.Complete();
            punchRawImageTween = heroPosition
                .DOShakePosition(heroShakeDuration, heroShakeStrength);
        }

        protected override void OnGameFailed(int score)
        {
            // Never fail
        }

        /// <summary>
        /// Ignores time until DecreaseTime opens the clock. The game ends only when timeLeft drops
        /// below zero: with 16 ms left and a 20 ms frame it reaches -4 and ends, while landing
        /// exactly on 0 waits one more frame.
        /// </summary>
        protected override void UpdateTimeLeft(int deltaTimeMilli)
        {
            if (!topBar.hasInit)
                return;
            timeSpent += deltaTimeMilli;
            timeLeft -= deltaTimeMilli;
            UpdateTopBar();
            if (timeLeft < 0)
            {
                GameOver();
            }
        }

        /// <summary>
        /// A manual leave only re-enables the close button and clears its flag. Any other finish,
        /// including a cheat, freezes the game, sets the score and closes the window; for example,
        /// 7 good taps at 10 points each score 70.
        /// </summary>
        public override void OnGameFinished(bool viaCheat = false)
        {
            if (!viaCheat && manualQuit) //When pressing Leave mid-game
            {
                topBar.ActivateCloseButton();
                manualQuit = false;
                return;
            }
            
            stopUpdate = true;
            owner.FinalScore = currentPreset.scorePerGoodWord * goodWordsTappedCount;
            Events.miniGameAboutToClose.Invoke(this);
            Close();
            Events.miniGameFinished.Invoke(owner);
        }

        /// <summary>
        /// Guarded by stopUpdate, so it runs once. Running out of time counts as a win: it stops
        /// the clock and every coroutine on this window, including Play and any pending respawns,
        /// then fires the victory trigger, stops the letter particles and fades out the clock.
        /// </summary>
        private void GameOver()
        {
            if (stopUpdate)
                return;
            StopUpdate();
            StopAllCoroutines();
            gameplayAnimator.SetTrigger(victoryID);
            vfxLetters.Stop();
            clockCanvasGroup.DOFade(0, 0.15f);
        }

        /// <summary>
        /// Parallel lists of the slots and words currently placed, kept in step by Add and Remove.
        /// Remove drops the first match in each list, and Uses compares words by reference.
        /// </summary>
        private struct InUse
        {
            private List<Word> usedWords;
            private List<Transform> usedTransforms;

            public InUse(int capacity)
            {
                usedWords = new List<Word>(capacity);
                usedTransforms = new List<Transform>(capacity);
            }

            public List<Transform> GetACopyOfTransforms()
            {
                return new List<Transform>(usedTransforms);
            }

            public void Remove(Transform t, Word w)
            {
                usedTransforms.Remove(t);
                usedWords.Remove(w);
            }

            public void Add(Transform t, Word w)
            {
                usedTransforms.Add(t);
                usedWords.Add(w);
            }

            public bool Uses(Word word)
            {
                return usedWords.Any(w => w == word);
            }
        }
    }
}
