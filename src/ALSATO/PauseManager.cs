/*
 * Keeps one global pause flag: a changed value pauses or resumes TimeScale, then raises
 * pauseChanged with the new value.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
	public static class PauseManager
	{
		
		static bool paused;
		public static bool IsPaused
		{
			get => paused;
			set
			{
				if (paused == value)
					return;
				paused = value;
				if (paused)
					TimeScale.Pause();
				else
					TimeScale.Play();
				GameEventSystem.Events.pauseChanged.Invoke(paused);
			}
		}
	}
}
