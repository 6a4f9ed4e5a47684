using System.Collections;
using System.Linq;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO
{
	/// <summary>
	/// Parameters to control the appearance of a game event
	/// </summary>
	[System.Serializable]
	public class MultipleAppearanceParameters
	{
		/// <summary>
		/// Determines what to do with the appearance times and duration when the level duration changes.
		/// </summary>
		public enum RescheduleMethod
		{
			None,
			Scale,
			Translate
		}

		/// Number of times the event will occur in the level
		[Tooltip("Number of times the event will occur in the level"), Range(0, 50)] 
		public int appearanceCount = 3;

		/// Duration of the appearance (in ms)
		[Tooltip("Duration of the appearance (in ms)"), Range(0, 100000)]
		[SerializeField, FormerlySerializedAs("appearanceDuration")] 
		private int _appearanceDuration = 1000;
		
		/// Delay before the first appearance (in ms)
		[Tooltip("Delay before the first appearance (in ms)"), Range(0, 500000)]
		[SerializeField, FormerlySerializedAs("appearanceDelay")] 
		private int _appearanceDelay = 0;
		
		/// Appearance will be randomly delayed or advanced by this time (in ms)
		[Tooltip("Appearance will be randomly delayed or advanced by this time (in ms)"), Range(0, 100000)]
		[SerializeField] 
		private int _appearanceRandomTimeShift = 5000;
		
		/// Determines what to do with the appearance times and duration when the level duration changes.
		[SerializeField] private RescheduleMethod rescheduleMethod = RescheduleMethod.Translate;

		[SerializeField] private bool manualTimes = false;

		[SerializeField, ConditionalHide(nameof(manualTimes))]
		private int[] appearanceTimes;

		private int[] inspectorAppearanceTimes;

		private int currentLevelEndTime, currentAppearanceDuration;
		private int appearanceIndex;
		private int startTime;
		
		readonly PausableWaitForFlexibleLevelTime waitForTime = new PausableWaitForFlexibleLevelTime();
		
		private bool started = false;

		public int Count => appearanceCount;
		public int Duration => (int)(_appearanceDuration * GameDifficulty.Current.levelsDurationMultiplier);
		public int Delay => (int)(_appearanceDelay * GameDifficulty.Current.levelsDurationMultiplier);
		public int RandomTimeShift => (int)(_appearanceRandomTimeShift * GameDifficulty.Current.levelsDurationMultiplier);
		
		public event System.Action show, hide;

		/// <summary>
		/// Called in a routine, supervises the appearance timings of the event.
		/// </summary>
		public IEnumerator Tick()
		{
			started = true;
			if(appearanceCount <= 0)
				yield break;
			var level = LevelScheduler.Instance.CurrentLevel;
			ScheduleAppearanceTimes(RandomTimeShift, ref appearanceTimes, level);
			SetStartTimeFromNow(ref appearanceTimes, level);

			if (hide == null) // avoid useless calls to waitForTime
				currentAppearanceDuration = 0;

			
			using (var events = GameEventSystem.Context(this))
			{
				switch (rescheduleMethod)
				{
					case RescheduleMethod.Scale:
						events.nextClientTimeAdvanced.AddListener(RescheduleScale);
						break;
					case RescheduleMethod.Translate:
						events.nextClientTimeAdvanced.AddListener(RescheduleTranslate);
						break;
					case RescheduleMethod.None:
						break;
					default:
						throw new System.ArgumentOutOfRangeException();
				}
			}

			if(startTime > 0)
				yield return waitForTime.Set(startTime);
			
			appearanceIndex = 0;
			while (true)
			{	
				// Start appearing
				yield return waitForTime.Set(appearanceTimes[appearanceIndex]);
				show?.Invoke();
				
				// Stop appearing
				if (currentAppearanceDuration > 0)
				{
					yield return waitForTime.Set(appearanceTimes[appearanceIndex] + currentAppearanceDuration);
					hide?.Invoke();
				}
				appearanceIndex++;
				if (appearanceIndex >= appearanceCount)
				{
					GameEventSystem.UnregisterFromAllEvents(this);
					break;
				}
			}
		}

		void SetStartTimeFromNow(ref int[] appearanceTimes, Level currentLevel)
		{			
			int currentLevelTime = LevelScheduler.LevelTime;
			int currentLevelEndTime = currentLevel.GetDuration();
			float levelTimeShift = (float)(currentLevelEndTime - currentLevelTime) / currentLevelEndTime;
			for (int i = 0; i < appearanceTimes.Length; i++)
			{
				appearanceTimes[i] = (int)(levelTimeShift * appearanceTimes[i]) + currentLevelTime;
			}

			currentAppearanceDuration = (int)(levelTimeShift * currentAppearanceDuration);
			startTime = (int)(levelTimeShift * startTime) + currentLevelTime;
		}


		/// <summary>
		/// Starting times of events are computed while event scheduling. If they need to be recomputed,
		/// this function is called first. 
		/// </summary>
		void ScheduleAppearanceTimes(float randomShift, ref int[] times, Level level)
		{
			// Get level duration and add the event's duration
			currentLevelEndTime = level.GetDuration();
			currentAppearanceDuration = Duration;
			startTime = Mathf.Max(0, Delay);

			bool timesValid = times != null && times.Length == appearanceCount;
			if (manualTimes && timesValid)
			{
				// Each run reschedules a copy: the times set in the inspector stay as they are.
				inspectorAppearanceTimes = inspectorAppearanceTimes ?? times;
				times = (int[]) inspectorAppearanceTimes.Clone();
				return;
			}
			
			if (!timesValid)
				times = new int[appearanceCount];
			
			// Divide level into sections
			int sectionDuration = (currentLevelEndTime - startTime) / (appearanceCount + 1);

			for (int i = 0; i < appearanceCount; i++)
			{
				// Set appearance time at the center of the i-th section
				times[i] = startTime + (i + 1) * sectionDuration + (int) ((Random.value - .5f) * randomShift);
			}
		}
		
		
		// Event will be advanced or delayed of timeGained.
		void RescheduleTranslate(int timeGained)
		{
			waitForTime.Translate(timeGained);
			for (int i = 0; i < appearanceTimes.Length; i++)
			{
				appearanceTimes[i] = appearanceTimes[i] - timeGained;
			}
		}

		
		// Proportions of time spent before appearance and after (level end) is kept equal.
		void RescheduleScale(int timeGained)
		{
			// appearanceTimes[i] should all be greater than LevelTime
			
			float currentLevelTime = LevelScheduler.LevelTime;
			float levelEnd = currentLevelEndTime - timeGained;

			float previousIntervalDuration = currentLevelEndTime - currentLevelTime;
			float scale = 0;
			if (previousIntervalDuration > 0)
				scale = (levelEnd - currentLevelTime)/previousIntervalDuration; // ratio between nextLevelEnd - levelTime and actual levelEnd - levelTime
			
			for (int i = 0; i < appearanceTimes.Length; i++)
				appearanceTimes[i] = (int)(currentLevelTime + (appearanceTimes[i]-currentLevelTime) * scale);

			currentAppearanceDuration = (int) (currentAppearanceDuration * scale);
			currentLevelEndTime = (int) levelEnd;
		}

		/// <summary>
		/// Pauses or unpauses the event
		/// </summary>
		public void SetPause(bool pause)
		{
			waitForTime.pause = pause;
		}
	}
}
