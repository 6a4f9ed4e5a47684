/*
 * Player for one object that plays sfx through its one serialized mixer group and can start a
 * chosen sfx whenever it is enabled. Tracking and stopping come from SFXAbstractPlayer, whose
 * OnDisable stops everything this player started.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
	public class SFXPlayer : SFXAbstractPlayer
	{
		[NotNull("Please assign an Audio Mixer Group or this SoundPlayer will not play.")]
		[SerializeField] protected AudioMixerGroup audioMixerGroup;

		[SerializeField] private SFX playThisOnEnable;

		/// <summary>
		/// Sees if there is a SFX to play on enable
		/// </summary>
		private void OnEnable()
		{
			// OnEnable runs after Awake, so the tracking list already exists here.
			if (playThisOnEnable)
			{
				Internal_Play(playThisOnEnable, audioMixerGroup);
			}
		}

		/// <summary>
		/// Plays the SFX with the specified Volume and Pitch.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public void Play(SFX sfx)
		{
			Internal_Play(sfx, audioMixerGroup);
		}

		/// <summary>
		/// Plays the SFX with the specified Volume and Pitch but stops other audio sources first.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public void PlayNoOverlap(SFX sfx)
		{
			// Stops everything this player tracks before starting the new sound.
			StopAll();
			Play(sfx);
		}
	}
}
