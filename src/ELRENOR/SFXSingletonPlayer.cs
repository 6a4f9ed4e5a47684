/*
 * Scene-wide sfx player that code without its own player reaches through one lazily obtained
 * instance. Instance returns the cached component, or else finds one in the scene, or else creates
 * a new GameObject carrying one, unless the app is quitting. The static methods do nothing outside
 * play mode, so editor code never creates that object.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
	public class SFXSingletonPlayer : SFXAbstractPlayer
	{
		protected static SFXSingletonPlayer _Instance;
		public static SFXSingletonPlayer Instance {
			get
			{
				// Need to define the existence of static instance here because we're not guaranteed that Awake will be called before any of the static methods are called.
				// e.g. accessing SFXSingletonPlayer.Instance before any other SFXSingletonPlayer.Awake method gets called.
				if (_Instance)
				{
					return _Instance;
				}

				_Instance = FindObjectOfType<SFXSingletonPlayer>();
				// While quitting, whatever was found is returned, even if nothing was found.
				if (_Instance || applicationQuitting)
				{
					return _Instance;
				}

				// Adding the component runs Awake at once, and Awake sets _Instance to this
				// object; the assignment here stores the same reference again.
				_Instance = new GameObject("SFXSingletonPlayer", typeof(SFXSingletonPlayer)).GetComponent<SFXSingletonPlayer>();
				// These flags keep the created object out of saved scenes and builds.
				_Instance.hideFlags = HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor;
				return _Instance;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="SFXSingletonPlayer"/> has been instantiated somewhere and has a reference to Instance.
		/// </summary>
		/// <value><c>true</c> if has instance; otherwise, <c>false</c>.</value>
		public static bool HasInstance {
			get {
				// The UnityEngine.Object bool conversion is false when no instance is set or the
				// instance was destroyed.
				return _Instance;
			}
		}

		/// <summary>
		/// Static and set only in OnApplicationQuit, so once true it stops Instance from creating
		/// objects for the rest of the run.
		/// </summary>
		private static bool applicationQuitting;

		/// <summary>
		/// Remember that the application is quitting. We don't want to recreate the audio manager during this time.
		/// </summary>
		private void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

		protected override void Awake()
		{
			// A second instance logs an error and skips base.Awake, so Instance keeps pointing at
			// the first one.
			if (HasInstance && _Instance != this)
			{
				Debug.LogError("Multiple instances of SFXSingletonPlayer!", this);
				return;
			}
			_Instance = this;
			base.Awake();
		}

		/// <summary>
		/// Plays the SFX with the specified Volume and Pitch.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public AudioSource Play(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			return Internal_Play(sfx, audioMixerGroup);
		}

		/// <summary>
		/// Plays the SFX with the specified Volume and Pitch but stops other audio sources first.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public void PlayNoOverlap(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			StopAll();
			Play(sfx, audioMixerGroup);
		}

		/// <summary>
		/// Plays sfx, will instantiate instance if return value is null. 
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public static AudioSource StaticPlay(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			// Outside play mode this returns null rather than touching Instance.
			if (Application.isPlaying)
			{
				return Instance.Play(sfx, audioMixerGroup);
			}
			return null;
		}

		/// <summary>
		/// Stop the specified sfx, if it's playing
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		public static void StaticStop(SFX sfx)
		{
			if (Application.isPlaying)
			{
				Instance.Stop(sfx);
			}
		}

		/// <summary>
		/// Plays the static no overlap.
		/// </summary>
		/// <param name="sfx">Sfx.</param>
		/// <param name="audioMixerGroup">Audio mixer group.</param>
		public static void StaticPlayNoOverlap(SFX sfx, AudioMixerGroup audioMixerGroup)
		{
			if (Application.isPlaying)
			{
				Instance.PlayNoOverlap(sfx, audioMixerGroup);
			}
		}
	}
}
