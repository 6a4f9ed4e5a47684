/*
 * Plays sound effects through the shared AudioManager and keeps a record of each playback it
 * starts, so they can later be stopped or changed. Internal_Play picks a random variant and gets a
 * source from AudioManager. It can also reroute the sound to the focus mixer group and apply the
 * sfx's snapshot. It then starts a coroutine that either replays a new variant every clip length
 * (over its pitch) or waits one such length and ends the sound. Every playback is stored in
 * currentlyPlaying with its source and coroutine, and the Stop methods remove entries from there,
 * resetting the snapshot of those that applied one. Awake creates that list, so it must run before
 * any play or set call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
	public abstract class SFXAbstractPlayer : ELRENORMono
	{
		/// <summary>
		/// Pairs a playing sfx with its source and with the coroutine that ends or repeats it, so
		/// Stop can end both together.
		/// </summary>
		protected class SFXPlaying
		{
			public SFX sfx;
			public AudioSource audioSource;
			public Coroutine coroutine;

			public SFXPlaying(SFX sfx, AudioSource audioSource, Coroutine coroutine)
			{
				this.sfx = sfx;
				this.audioSource = audioSource;
				this.coroutine = coroutine;
			}
		}

		/// <summary>
		/// Created in Awake; Internal_Play, StopAudioSource, SetPitch and SetVolume use it
		/// directly, so they must not run before Awake.
		/// </summary>
		protected List<SFXPlaying> currentlyPlaying;

		#region Monobehaviour
		protected virtual void Awake()
		{
			currentlyPlaying = new List<SFXPlaying>();
		}

		protected virtual void OnDisable()
		{
			StopAll();
		}
		#endregion

		#region Setup
		/// <summary>
		/// Gets an Audio Source and sets it up with the proper parameters before returning it.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		/// <param name="audioMixerGroup">Audio mixer group.</param>
		protected virtual AudioSource GetAndSetupAudioSource(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			// One index is used for the clip, volume and pitch, so all three come from the same
			// variant.
			int randomIndex = sfx.GetRandomSoundIndex();
			AudioSource audioSource = Singleton<AudioManager>.Instance.Play(sfx.GetAudioClip(randomIndex), audioMixerGroup);
			SetupAudioSource(audioSource, sfx, randomIndex);
			return audioSource;
		}

		protected virtual void SetupAudioSource(AudioSource audioSource, SFX sfx, int sfxSoundIndex, bool getAudioClip = false)
		{
			// Only LoopingSound passes true, because it reuses a source and must swap in the newly
			// picked clip; the first play already passed its clip to AudioManager.
			if (getAudioClip)
			{
				audioSource.clip = sfx.GetAudioClip(sfxSoundIndex);
			}
			// The source never loops by itself even when the sfx loops; LoopingSound restarts it
			// so that each repeat can pick a new random variant.
			audioSource.loop = false;
			audioSource.volume = sfx.GetVolume(sfxSoundIndex);
			audioSource.pitch = sfx.GetPitch(sfxSoundIndex);
			audioSource.panStereo = sfx.GetPanStereo();
		}

		/// <summary>
		/// Plays a SFX with the provided information after getting and setting up an Audio Source
		/// </summary>
		/// <returns>The play SFX.</returns>
		/// <param name="sfx">Sfx.</param>
		/// <param name="audioMixerGroup">Audio mixer group.</param>
		protected virtual AudioSource Internal_Play(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			// Unity's null check also catches destroyed objects; nothing is played or tracked
			// then, and callers get null.
			if (!sfx || !audioMixerGroup)
			{
				return null;
			}

			// Focus routing happens only when the global SFX volume is above -80, the floor of a
			// Unity mixer's decibel range, so a fully muted mix is left as it is.
			if (sfx.overrideSnapshot && Singleton<AudioManager>.Instance.GetGlobalSFXVolume() > -80f)
			{
				audioMixerGroup = Singleton<AudioManager>.Instance.GetFocusMixerGroup();
				Singleton<AudioManager>.Instance.ApplySnapshot(sfx.snapshot, sfx.transitionDuration);
			}

			AudioSource audioSource = GetAndSetupAudioSource(sfx, audioMixerGroup);

			// The coroutine is stored with the entry so Stop can cancel the wait or loop for this
			// playback only.
			if (sfx.GetLoop())
			{
				currentlyPlaying.Add(new SFXPlaying(sfx, audioSource, StartCoroutine(LoopingSound(audioSource, sfx))));
			}
			else
			{
				currentlyPlaying.Add(new SFXPlaying(sfx, audioSource, StartCoroutine(WaitForEndOfSound(audioSource, sfx))));
			}

			return audioSource;
		}

		/// <summary>
		/// StopAll also cancels every coroutine, so no earlier wait can end the new sound.
		/// </summary>
		protected virtual AudioSource Internal_PlayNoOverlap(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			StopAll();
			return Internal_Play(sfx, audioMixerGroup);
		}
		#endregion

		#region Waiting
		/// <summary>
		/// Coroutine for waiting for a sound to end
		/// </summary>
		/// <param name="audioSource">Audio source.</param>
		/// <param name="sfx">Sfx.</param>
		protected virtual IEnumerator WaitForEndOfSound(AudioSource audioSource, SFX sfx)
		{
			// On these early exits the entry stays in currentlyPlaying until StopAll or Stop
			// removes it.
			if (!audioSource)
			{
				Debug.LogError("No Audio Source");
				yield break;
			}

			if (!audioSource.clip)
			{
				Debug.LogError("Audio Source " + audioSource.name + " has no clip");
				yield break;
			}

			// Need to use unscaled time in case the game's time scale is affecting sound durations;
			// the clip lasts its length divided by its pitch.
			yield return new WaitForSecondsRealtime(audioSource.clip.length / Mathf.Abs(audioSource.pitch));

			// Resets whenever the sfx overrides the snapshot, without re-checking the volume
			// condition that was used when applying it.
			if (sfx.overrideSnapshot)
			{
				Singleton<AudioManager>.Instance.ResetSnapshot(sfx.transitionDuration);
			}

			// Stops the source and removes its entry, so later SetPitch or SetVolume calls no
			// longer find this playback.
			StopAudioSource(audioSource);
		}

		/// <summary>
		/// Coroutine for looping a sound
		/// </summary>
		/// <param name="audioSource">Audio source.</param>
		/// <param name="sfx">Sfx.</param>
		protected virtual IEnumerator LoopingSound(AudioSource audioSource, SFX sfx)
		{
			// Runs until StopAll or Stop cancels it. It waits the current clip's length over its
			// pitch in real time, then applies a new random variant's clip, volume, pitch and pan
			// to the same source and restarts it. It never resets the snapshot; StopAll and Stop do.
			while (true)
			{
				yield return new WaitForSecondsRealtime(audioSource.clip.length / Mathf.Abs(audioSource.pitch));
				SetupAudioSource(audioSource, sfx, sfx.GetRandomSoundIndex(), true);
				audioSource.Play();
			}
		}
		#endregion

		#region Stopping
		public virtual void StopAll()
		{
			// Coroutines are stopped first, so that no pending wait or loop acts on sources after
			// they are stopped.
			StopAllCoroutines();
			if (currentlyPlaying == null)
			{
				return;
			}
			AudioManager audioManager = Singleton<AudioManager>.Instance;
			// If the manager is missing, the sources are not stopped but the list is still
			// cleared.
			if (audioManager)
			{
				for (int i = currentlyPlaying.Count - 1; i >= 0; i--)
				{
					audioManager.Stop(currentlyPlaying[i].audioSource);
					// The cancelled coroutine can no longer reset the snapshot at the sound's end.
					if (currentlyPlaying[i].sfx.overrideSnapshot)
					{
						audioManager.ResetSnapshot(currentlyPlaying[i].sfx.transitionDuration);
					}
				}
			}
			currentlyPlaying.Clear();
		}

		/// <summary>
		/// Stops every playing instance of the specified sfx.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public virtual void Stop(SFX sfx)
		{
			if (sfx == null)
			{
				return;
			}
			if (currentlyPlaying == null)
			{
				return;
			}
			// Walks backwards so RemoveAt does not skip entries; with [A, B, A] and sfx A, index 2
			// is removed, 1 is kept and 0 is removed.
			for (var i = currentlyPlaying.Count - 1; i >= 0; i--)
			{
				if (currentlyPlaying[i].sfx == sfx)
				{
					Singleton<AudioManager>.Instance.Stop(currentlyPlaying[i].audioSource);
					// Without this, a looping coroutine would restart the stopped source after its
					// next wait.
					StopCoroutine(currentlyPlaying[i].coroutine);
					if (sfx.overrideSnapshot)
					{
						Singleton<AudioManager>.Instance.ResetSnapshot(sfx.transitionDuration);
					}
					currentlyPlaying.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Stop audio source and remove it from the currently playing array
		/// </summary>
		/// <param name="audioSource">Audio source.</param>
		protected virtual void StopAudioSource(AudioSource audioSource)
		{
			Singleton<AudioManager>.Instance.Stop(audioSource);
			// Removes just one entry, the last one that holds this source.
			for (var i = currentlyPlaying.Count - 1; i >= 0; i--)
			{
				if (currentlyPlaying[i].audioSource == audioSource)
				{
					currentlyPlaying.RemoveAt(i);
					return;
				}
			}
		}
		#endregion

		/// <summary>
		/// Sets the pitch of an active sfx.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		/// <param name="pitch">Pitch.</param>
		public void SetPitch(SFX sfx, float pitch)
		{
			if (sfx == null)
			{
				return;
			}
			// Only the most recently added instance of the sfx is changed; for a looping sfx the
			// next repeat overwrites it with the variant's pitch.
			for (int i = currentlyPlaying.Count - 1; i >= 0; i--)
			{
				if (currentlyPlaying[i].sfx == sfx)
				{
					currentlyPlaying[i].audioSource.pitch = pitch;
					return;
				}
			}
		}

		/// <summary>
		/// Sets the volume of an active sfx.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		/// <param name="volume">Volume.</param>
		public void SetVolume(SFX sfx, float volume)
		{
			if (sfx == null)
			{
				return;
			}
			// Like SetPitch, this changes only the newest instance, and a loop's next repeat
			// resets the volume.
			for (int i = currentlyPlaying.Count - 1; i >= 0; i--)
			{
				if (currentlyPlaying[i].sfx == sfx)
				{
					currentlyPlaying[i].audioSource.volume = volume;
					return;
				}
			}
		}
	}
}
