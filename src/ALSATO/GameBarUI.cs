/*
 * Drives the in-game bar: the two score bars, the clock dial and the pause gate. Shift start
 * initialises the score bars from the customer level, turns on per-frame clock updates and opens
 * the window, and Update then sets the dial from the level scheduler's progress ratio. Level end,
 * level left and level clear reset the clock and close the window. Pause requests go through only
 * while PauseAllowed holds, and story telling, minigames and level flags switch it off. A time
 * bonus stops the live clock and animates it toward a computed fill instead.
 */
using System.Collections;
using ELRENOR;
using ALSATO.LevelScheduling;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using static ELRENOR.GameEventSystem;

namespace ALSATO
{
	public class GameBarUI : BaseWindow
	{
		[Header("Score")] 
		[SerializeField] private ScoreBar_InGame scoreBar = null;
		[SerializeField] private ScoreBar_Ghost scoreBarGhost;

		/// <summary>
		/// Pausing needs both the runtime flag and the level's permission. The setter changes only
		/// the runtime flag, so a level that forbids pause stays blocked until a later levelReady
		/// resets levelForbidPause.
		/// </summary>
		public bool PauseAllowed
		{
			get => _pauseAllowed && !levelForbidPause;
			private set => _pauseAllowed = value;
		}
			

		[Header("Clock")] 
		public Image clockImage = null;

		public Image clockPointer = null;
		public Image clockGainedTimeFillImage = null;

		[SerializeField] private Color rewardTimeColor = Color.green;

		[SerializeField] private Color gainTimeColor = default;
		[SerializeField] private Color looseTimeColor = default;
		[SerializeField] private UnityEvent onTimeBonusMessage = default;

		[SerializeField] private Canvas barCanvas = null;

		[Tooltip("The percentage of the clock at which it should start blinking red."), Range(0, 1)]
		public float blinkingAtPercentage = 0.8f;

		public float blinkSpeed = 50f;
		public float blinkFactor = 10f;

		public Color blinkColor = Color.red;
		public Color normalColor = Color.green;

		[Space] public GameObject storyLevelBackground;
		public GameObject challengeLevelBackground;

		public GameObject mouse;

		private bool updateClock = false;


		private bool levelForbidPause = false;
		private bool _pauseAllowed;


		void Awake()
		{
			updateClock = false;
		}


		void OnEnable()
		{
			using (Context(this))
			{
				var events = Events;
				events.scoreChanged.AddListener(OnScoreChanged);
				events.startOfShift.AddListener(OnStartOfService);
				events.levelFinished.AddListener(OnLevelFinished);
				events.levelLeft.AddListener(ResetClock);
				events.levelLeft.AddListener(CloseGameUI);
				events.onClearLevel.AddListener(CloseGameUI);
				events.mouseFound.AddListener(OnMouseFound);
				events.pauseClicked.AddListener(OnPauseClicked);
				events.OnBackButtonPressed.AddListener(OnPauseButtonPressed);
				// Every level starts with pause blocked. Pause opens again at shift start, or when
				// a story or a minigame ends.
				events.levelReady.AddListener(l =>
				{
					levelForbidPause = l.forbidPause;
					PauseAllowed = false;
					if (l.HideScoreBar)
						if (barCanvas) barCanvas.enabled = false;
				});
				events.aboutToOpenMinigame.AddListener(OnOpenMinigame);
				events.miniGameClosed.AddListener(OnCloseMinigame);

				events.giveTimeBonus.AddListener(OnGiveTimeBonus);
				events.tellStoryStarted.AddListener(OnTellStoryStarted);
				events.tellStoryFinished.AddListener(OnTellStoryFinished);
			}
			
			PauseAllowed = false;
		}

		void OnTellStoryFinished()
		{
			PauseAllowed = true;
		}

		void OnTellStoryStarted()
		{
			PauseAllowed = false;
		}

		void OnGiveTimeBonus(TimeBonus timeBonus)
		{
			// The live clock stays off until the next shift start sets updateClock again, so
			// Update does not overwrite the animated fill.
			updateClock = false;
			clockImage.color = normalColor;
			if (clockGainedTimeFillImage)
				clockGainedTimeFillImage.color = rewardTimeColor;

			// Example: message index 0 of a count of 2 gives 0.5. With levelTime 30000 and
			// levelDuration 60000, the time value is 45000 and the target fill is 0.75. The last
			// message, index count-1, reaches a full dial.
			float timeBonusProgress = (timeBonus.messageIndex + 1f) / timeBonus.messageCount;
			float timeValue = Mathf.Lerp(timeBonus.levelTime, timeBonus.levelDuration, timeBonusProgress);
			float targetProgress = timeValue / timeBonus.levelDuration;
			onTimeBonusMessage.Invoke();

			StartCoroutine(AnimateFill(targetProgress, timeBonus.displayDuration));
		}

		/// <summary>
		/// The pointer turns clockwise as progress grows: 0.25 gives -90 degrees about z and a
		/// quarter fill.
		/// </summary>
		private void SetClockPointer(float progress)
		{
			clockPointer.transform.localRotation = Quaternion.Euler(0, 0, progress * -360);
			clockImage.fillAmount = progress;
		}

		/// <summary>
		/// Lerps from the current fill to the target over displayDuration of scaled time, then sets
		/// the exact target. A duration of zero or less skips the loop and jumps straight to the
		/// target.
		/// </summary>
		IEnumerator AnimateFill(float endProgress, float displayDuration)
		{
			float startProgess = clockImage.fillAmount;
			for (float time = 0; time < displayDuration; time += Time.deltaTime)
			{
				float t = time / displayDuration;
				SetClockPointer(Mathf.Lerp(startProgess, endProgress, t));
				yield return null;
			}

			this.SetClockPointer(endProgress);
		}

		void OnCloseMinigame(MiniGame arg0)
		{
			PauseAllowed = true;
		}

		void OnOpenMinigame(MiniGame arg0)
		{
			PauseAllowed = false;
		}
		
		void OnLevelFinished()
		{
			ResetClock();
			CloseGameUI();
		}

		void OnEndOfShift()
		{
			ResetClock();
			PauseAllowed = false;
		}

		void OnPauseClicked()
		{
			if (PauseAllowed)
			{
				PauseMenu.OnPauseClicked();
			}
		}

		void CloseGameUI()
		{
			Close();
		}

		void OnDisable()
		{
			UnregisterFromAllEvents(this);
		}
		
		
		void Update()
		{
			UpdateClock();
		}
		
		
		protected void UpdateClock()
		{
			if (!updateClock || !clockPointer)
				return;
			var levelScheduler = LevelScheduler.Instance;
			float progress = levelScheduler.GetLevelProgressRatio();
			SetClockPointer(progress);
			if (progress >= blinkingAtPercentage)
			{
				// The sine argument grows with the square of the overshoot past the threshold, so
				// the blinking speeds up toward the end. With threshold 0.8, speed 50 and factor
				// 10, progress 0.9 gives 0.5 * 50 * 1 = 25.
				float sineRange = (progress - blinkingAtPercentage) / (1f - blinkingAtPercentage)
				                  * blinkSpeed * ((progress - blinkingAtPercentage) * blinkFactor);

				clockImage.color = Color.Lerp(normalColor, blinkColor, Mathf.Abs(Mathf.Sin(sineRange)));
			}

			if (clockGainedTimeFillImage)
			{
				// The gained-time arc turns looseTimeColor once it and the elapsed progress
				// together pass a full turn, for example 0.3 gained at progress 0.8.
				clockGainedTimeFillImage.fillAmount = levelScheduler.GainedTimeRatio();
				clockGainedTimeFillImage.color = (clockGainedTimeFillImage.fillAmount + progress > 1f)
					? looseTimeColor
					: gainTimeColor;
			}
		}


		protected void ResetClock()
		{
			updateClock = false;
			clockImage.fillAmount = 0f;
			clockPointer.transform.localRotation = Quaternion.identity;
			clockImage.color = normalColor;
			if (clockGainedTimeFillImage)
			{
				clockGainedTimeFillImage.fillAmount = 0;
			}
		}

		/// <summary>
		/// Non-customer levels leave the bar closed and the clock off. Challenge levels swap in the
		/// challenge background and hide the mouse.
		/// </summary>
		void OnStartOfService(Level level)
		{
			if(!(level is CustomerLevel clevel))
				return;
			PauseAllowed = true;
			updateClock = true;
			if (clevel.IsChallenge)
			{
				storyLevelBackground.SetActive(false);
				challengeLevelBackground.SetActive(true);
				mouse.SetActive(false);
			}
			
			if (!LevelScheduler.Instance)
			{
				throw new System.Exception("GameBarUI created before level creation");
			}
			
			scoreBar.InitWithLevel(clevel);
			scoreBarGhost.InitWithLevel(clevel);

			if (clockPointer && clockImage)
				clockPointer.transform.localRotation = Quaternion.identity;
			Open();
		}

		protected void OnScoreChanged(int score)
		{
			scoreBar.AnimateForScore(score);
			scoreBarGhost.AnimateForScore(score);
		}

		/// <summary>
		/// Raises pauseClicked, and its listener OnPauseClicked checks PauseAllowed again before
		/// opening the pause menu.
		/// </summary>
		public void OnPauseButtonPressed()
		{
			if (PauseAllowed)
			{
				Events.pauseClicked.Invoke();
			}
		}


		private void OnMouseFound(FindTheMouseGame arg0)
		{
			scoreBar.AnimateMouseFound();
		}

		public RectTransform GetScoreFillRectangle()
		{
			return scoreBar.FillRectTransform;
		}

		/// <summary>
		/// Returns at once if the game is already paused. Losing focus goes on only when
		/// runInBackground is set, while gaining focus always goes on. The raised pauseClicked
		/// still passes through OnPauseClicked and its PauseAllowed check.
		/// </summary>
		private void OnApplicationFocus(bool hasFocus)
		{
			if (PauseManager.IsPaused)
				return;

			if (!Application.runInBackground && !hasFocus)
				return;
			
			var levelScheduler = Singleton<LevelScheduler>.Instance;

			if (!levelScheduler)
				return;

			// Always pause when alt-tabbing or click out of the window.
			if (levelScheduler.IsInMinigame() || levelScheduler.IsPlayingCinematic() || !levelScheduler.IsInGamePlay()
			    || levelScheduler.CurrentLevel.forbidPause)
				return;

			Events.pauseClicked.Invoke();
		}
	}
}
