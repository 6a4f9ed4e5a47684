/*
 * Drives one character's presentation and movement: Animator parameters, cinematic clips played
 * through a SimpleAnimation component added at runtime, blended facial expressions, eye blinks,
 * mouth movement, dialog balloons, carried props, facing direction and movement between anchor
 * points. Update runs first: it needs a LevelScheduler and an Animator, writes the "run" parameter
 * and moves the balloon to its anchor. LateUpdate runs after the Animator has evaluated, so its
 * blend-shape writes and rotation replace what the animation set for that frame. Cinematic clips
 * are sequenced by one coroutine, which hands the last clip to a looping coroutine; the two share
 * their handles, lastPauseClip and cineSimpleAnimation. Game event listeners are added in OnEnable
 * and dropped in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ECM.Components;
using ECM.Controllers;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace ALSATO
{
	public class Character : ELRENORMono
	{
		/// <summary>
		/// Cached property ID so ShowOutline sets _OutlineWidth by integer rather than by string on
		/// every renderer.
		/// </summary>
		public static int outlineWidthHash = Shader.PropertyToID("_OutlineWidth");

		[SerializeField]
		protected float rotateSpeed = 1600.0f;

		#region PROPRIETES

		public bool AnimateInMinigames { get; set; }
		/// <summary>
		/// Setting a target always clears lookAtOverride, so any offset made by OffsetLookAt is
		/// dropped when a new target arrives; OffsetLookAt relies on this by writing its override
		/// after it has set the target.
		/// </summary>
		internal Vector3? lookAtTarget
		{
			set
			{
				_lookAtTarget  = value;
				lookAtOverride = null;
			}
			get => _lookAtTarget;
		}

		public bool run { get; set; }
		public bool work { get; set; }

		/// <summary>
		/// The setter always closes the current balloon first; the pop-up sound plays only when the
		/// new value is a live Unity object, so assigning null just closes.
		/// </summary>
		public Balloon Balloon
		{
			get => _balloon;
			set
			{
				CloseBalloon();
				_balloon = value;
				if (_balloon)
				{
					PlaySFX(ScriptableObjectSingleton<SoundParameters>.Instance.customerBalloonPopUpSFX);
				}
			}
		}

		#endregion

		/// <summary>
		/// Upper bound, in seconds, for every cinematic crossfade; shorter clips blend over 40% of
		/// their length instead.
		/// </summary>
		private const float BLEND_DURATION = 0.3f;
		public const  float outlineWidth   = 0.03f;

		[Header("Character")]
		[SerializeField]
		public CharacterParameters characterParameters;
		[SerializeField]
		public bool autoEyeBlinkEnabled;
		private Vector3? _lookAtTarget;
		private CharacterBehaviour myBehaviour;

		[SerializeField]
		private bool disableOverrideController;


		#region Unity Function

		protected virtual void OnEnable()
		{
			// Fetched on each enable; GetDefaultAnimatorController and MoveTo read it, and both
			// accept it being absent.
			myBehaviour = GetComponent<CharacterBehaviour>();

			// Listeners are registered under a context bound to this instance; OnDisable passes
			// the same instance to UnregisterFromAllEvents, so every enable is paired with a
			// removal.
			using (GameEventSystem.Context(this))
			{
				EventHolder events = GameEventSystem.Events;
				events
					.onClearLevel
					.AddListener(() =>
					{
						// Deactivating the GameObject also disables this component, which runs
						// OnDisable and drops these listeners.
						gameObject.SetActive(false);
					});

				events
					.cinematicSkipped
					.AddListener(OnCinematicSkippedOrFinished);

				events
					.introFinished
					.AddListener(OnCinematicSkippedOrFinished);

				events
					.outroFinished
					.AddListener(OnCinematicSkippedOrFinished);

				events
					.introStarted
					.AddListener(OnCinematicsStarted);

				events
					.outroStarted
					.AddListener(OnCinematicsStarted);

				events
					.dialogSkipped
					.AddListener(OnDialogSkipped);
			}

			// hasRun must be refreshed whenever the controller may have changed, so this also runs
			// on cinematic start and end, on BodyType changes and in SetAnimatorController.
			CheckAvailableAnimatorProperties();

			if (characterParameters)
			{
				// Started on every enable, but only when parameters exist, because NextBlinkTime
				// and EyeBlink read them unguarded.
				StartCoroutine(EyeBlinkCoroutine());
			}
		}

		private void OnDisable()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		private void CheckAvailableAnimatorProperties()
		{
			// True only when an Animator is assigned and it reports a "run" parameter;
			// UpdateAnimatorParameters skips SetBool otherwise.
			hasRun = characterAnimator  &&
			         characterAnimator.HasProperty("run");
		}

		private void OnCinematicsStarted()
		{
			CheckAvailableAnimatorProperties();
		}

		private void OnCinematicSkippedOrFinished()
		{
			// A cinematic that ends or is skipped resets mouth, balloon and the clip sequence, and
			// destroys the SimpleAnimation component so the next cinematic rebuilds it in
			// PlayPauseCinematicAnimations.
			StopMouthMovement();
			CloseBalloon();
			StopCineAnimationCoroutine(true);

			CheckAvailableAnimatorProperties();
		}

		private void OnDialogSkipped()
		{
			// Only acts when no loop is already running: the current sequence is cut and the loop
			// starts on lastPauseClip with a crossfade, jumping to the sequence's final clip.
			if (cineSimpleAnimation && cineAnimationLoopOnLastCoroutine == null)
			{
				StopCineAnimationCoroutine(false);

				this.StopAndStartCoroutine(ref cineAnimationLoopOnLastCoroutine,
				                           LoopOnClipCoroutine(lastPauseClip, true));
			}
		}

		private void CrossfadeTo(string stateName, float duration = BLEND_DURATION)
		{
			// A state that is nearly silent (weight under 0.1) is rewound, so fading it in starts
			// at its first frame instead of resuming partway through.
			if (cineSimpleAnimation.GetState(stateName).weight < 0.1f)
			{
				cineSimpleAnimation.GetState(stateName).normalizedTime = 0;
			}

			if (CharacterBehaviour.ShowDebug.showDebug)
			{
				DisplayAllSimpleCineStates();
			}

			// force stop all animations except the one we want to play!
			int                   playingStates = 0;
			SimpleAnimation.State state         = null;
			// Counts states with any weight while locating the target state by name; the target
			// can be missing, leaving state null.
			foreach (SimpleAnimation.State aState in cineSimpleAnimation.GetStates())
			{
				if (aState.weight > 0)
				{
					playingStates++;
				}

				if (aState.name == stateName)
				{
					state = aState;
				}
			}

			// With two or more states audible, a crossfade would blend several clips, so the code
			// cuts hard to the target instead. Example: A at weight 1 and B fading out at 0.4,
			// then a call for C gives playingStates 2, so A and B stop and C plays.
			if (playingStates > 1)
			{
				StopAllAnimations(stateName);
				cineSimpleAnimation.Play(stateName);

				return;
			}

			// A zero duration (the first clip of a list when stopPreviousOnes is set) is a hard
			// switch. StopAllAnimations with no exception zeroes every state, the target included;
			// the following Play restarts it.
			if (duration.IsAlmost(0f))
			{
				if (state != null)
				{
					state.time   = 0.0f;
					state.weight = 1.0f;
				}

				StopAllAnimations();
				cineSimpleAnimation.Play(stateName);
			}
			else
			{
				cineSimpleAnimation.CrossFade(stateName, duration);
			}
		}

		/// <summary>
		/// The excepted state is forced to full weight and played; every other state is silenced
		/// and stopped. The default "" matches only a state with an empty name.
		/// </summary>
		private void StopAllAnimations(string except = "")
		{
			foreach (SimpleAnimation.State aState in cineSimpleAnimation.GetStates())
			{
				if (aState.name == except)
				{
					aState.weight = 1;
					cineSimpleAnimation.Play(aState.name);
				}
				else
				{
					aState.weight = 0;
					cineSimpleAnimation.Stop(aState.name);
				}
			}
		}

		/// <summary>
		/// Only the sequencing coroutine is stopped here. With destroy, the SimpleAnimation
		/// component itself is removed and cineSimpleAnimation then tests false.
		/// </summary>
		public void StopCineAnimationCoroutine(bool destroy = false)
		{
			if (cineAnimationCoroutine != null)
			{
				this.DestroyCoroutine(ref cineAnimationCoroutine);
			}

			if (destroy && cineSimpleAnimation)
			{
				Destroy(cineSimpleAnimation);
			}
		}

		/// <summary>
		/// Raised every Update right after "run" is written, and only while the Animator's
		/// GameObject is active, so listeners can push their own parameters at the same point.
		/// </summary>
		public event Action onUpdateAnimationParameters;
		private bool hasRun;

		private void UpdateAnimatorParameters()
		{
			// Parameters are not written while the Animator's object is inactive in the hierarchy;
			// onUpdateAnimationParameters is skipped too.
			if (characterAnimator.gameObject.activeInHierarchy)
			{
				if (hasRun)
				{
					characterAnimator.SetBool("run", run);
				}

				onUpdateAnimationParameters?.Invoke();
			}
		}

		public Animator GetAnimator()
		{
			return characterAnimator;
		}

		public void AnimatorSetBool(string paramName, bool value)
		{
			characterAnimator.SetBool(paramName, value);
		}

		public void AnimatorSetBool(int paramHash, bool value)
		{
			characterAnimator.SetBool(paramHash, value);
		}

		public void AnimatorSetTrigger(string paramName)
		{
			characterAnimator.SetTrigger(paramName);
		}

		public void AnimatorSetTrigger(int paramHash)
		{
			characterAnimator.SetTrigger(paramHash);
		}

		public void AnimatorSetFloat(string paramName, float value)
		{
			characterAnimator.SetFloat(paramName, value);
		}

		public void AnimatorSetFloat(int paramHash, float value)
		{
			characterAnimator.SetFloat(paramHash, value);
		}

		public void AnimatorSetInt(string paramName, int value)
		{
			characterAnimator.SetInteger(paramName, value);
		}

		public void AnimatorSetInt(int paramHash, int value)
		{
			characterAnimator.SetInteger(paramHash, value);
		}

		public void SetCineAnimationOutputWeight(float newWeight)
		{
			if (cineSimpleAnimation)
			{
				// The weight never goes below 0.001: a request for 0, as in
				// StopAllSimpleAnimationStates, sets 0.001.
				cineAnimationOutput.SetWeight(Mathf.Max(0.001f, newWeight));
			}
		}

		private void OverrideCineAnimationOutput()
		{
			// Takes the first AnimationPlayableOutput of the SimpleAnimation graph;
			// SetCineAnimationOutputWeight changes this output's weight.
			cineAnimationOutput = (AnimationPlayableOutput)cineSimpleAnimation.GetGraph().GetOutputByType<AnimationPlayableOutput>(index: 0);
		}

		public void StopCurrentAnimations()
		{
			StopCineAnimationCoroutine(false);
			StopAllSimpleAnimationStates(true);
		}

		/// <summary>
		/// With stopComponent false, states are silenced but the component keeps running and the
		/// output weight is left as it was; PlayPauseCinematicAnimations uses this when chaining a
		/// new list.
		/// </summary>
		private void StopAllSimpleAnimationStates(bool stopComponent = true)
		{
			if (cineSimpleAnimation)
			{
				foreach (SimpleAnimation.State aState in cineSimpleAnimation.GetStates())
				{
					aState.weight = 0;
					cineSimpleAnimation.Stop(aState.name);
				}

				if (stopComponent)
				{
					cineSimpleAnimation.Stop();
					SetCineAnimationOutputWeight(0f);
				}
			}
		}

#endregion

		/// <summary>
		/// Outside play mode this does nothing. Both the running sequence and the loop are ended
		/// before the new sequence starts, and its handle is kept in cineAnimationCoroutine.
		/// </summary>
		public void ChangeCinematicAnimation(List<AnimationClip> clips, bool stopPreviousOnes = false)
		{
			if (Application.isPlaying)
			{
				StopCineAnimationCoroutine(false);

				if (cineAnimationLoopOnLastCoroutine != null)
				{
					this.DestroyCoroutine(ref cineAnimationLoopOnLastCoroutine);
				}

				cineAnimationCoroutine = StartCoroutine(PlayPauseCinematicAnimations(clips, stopPreviousOnes));
			}
		}

		private IEnumerator PlayPauseCinematicAnimations(List<AnimationClip> clips,
		                                                 bool                stopPreviousOnes = false)
		{
			// Stop current ones in the previous animator graph
			if (stopPreviousOnes)
			{
				// Runs before the empty-list check, so a null or empty list with stopPreviousOnes
				// is stopped twice, the second time completely.
				StopAllSimpleAnimationStates(stopComponent: false);
			}

			// Verification: there has to be at least one new clip
			if (clips == null ||
			    clips.Count == 0)
			{
				StopAllSimpleAnimationStates();
				yield break;
			}

			// The component is created lazily on the Animator's GameObject and set to
			// AlwaysAnimate. Any exception while creating it leaves cineSimpleAnimation null, and
			// the rest of the coroutine then plays nothing.
			try
			{
				if (!cineSimpleAnimation)
				{
					cineSimpleAnimation             = characterAnimator.gameObject.EnsureExists<SimpleAnimation>();
					cineSimpleAnimation.enabled     = true;
					cineSimpleAnimation.cullingMode = AnimatorCullingMode.AlwaysAnimate;
					OverrideCineAnimationOutput();
				}
			}
			catch (Exception)
			{
				cineSimpleAnimation = null;
			}

			if (cineSimpleAnimation)
			{
				foreach (AnimationClip aClip in clips)
				{
					// States are keyed by clip name: a clip whose name is already registered is
					// not added again, and new states start silent and rewound, ready for
					// CrossfadeTo.
					if (!cineSimpleAnimation.GetStates().Any(state => state.name == aClip.name))
					{
						cineSimpleAnimation.AddClip(aClip, aClip.name);
						cineSimpleAnimation.GetState(aClip.name)
						                   .weight = 0.0f;
						cineSimpleAnimation.GetState(aClip.name)
						                   .normalizedTime = 0.0f;
					}

					// After the loop this holds the list's last clip; OnDialogSkipped jumps to it.
					lastPauseClip = aClip;
				}

				// Every clip except the last is played here in order; the last clip is left to
				// LoopOnClipCoroutine.
				for (int currentIndex = 0; currentIndex < clips.Count - 1; currentIndex++)
				{
					AnimationClip clip = clips[currentIndex];

					// Example: a 0.5 s clip blends over min(0.3, 0.2) = 0.2 s, while a 2 s clip
					// blends over the full 0.3 s.
					var blendtime = Mathf.Min(BLEND_DURATION, clip.length * 0.4f);

					if (stopPreviousOnes &&
					    currentIndex     == 0)
					{
						blendtime = 0;
					}

					CrossfadeTo(clip.name, blendtime);

					float nextClipBlendDuration = 0;

					// The wait ends early by the next clip's blend time, so its crossfade overlaps
					// this clip's tail. The blend is also capped at half this clip's length.
					// Example: a 2 s clip followed by a 0.5 s clip gives min(0.3, 0.2) = 0.2 and
					// min(0.2, 1.0) = 0.2, so the wait is 1.8 s.
					nextClipBlendDuration = Mathf.Min(BLEND_DURATION, clips[currentIndex + 1].length   * .4f);
					nextClipBlendDuration = Mathf.Min(nextClipBlendDuration, clip.length / 2.0f);

					yield return new WaitForSeconds(clip.length - nextClipBlendDuration);
				}

				bool crossFade = true;
				// A single clip that replaces earlier ones starts at once with no crossfade; in
				// every other case the loop fades the last clip in.
				if (clips.Count == 1 &&
				    stopPreviousOnes)
				{
					crossFade = false;
					cineSimpleAnimation.Play(clips[0].name);
				}

				this.StopAndStartCoroutine(ref cineAnimationLoopOnLastCoroutine,
				                           LoopOnClipCoroutine(clips.Last(), crossFade));
			}
		}

		private IEnumerator LoopOnClipCoroutine(AnimationClip aClip,
		                                        bool          crossfade = false)
		{
			// When PlayPauseCinematicAnimations starts this loop, cineAnimationCoroutine is the
			// sequence that started it; its handle is passed to DestroyCoroutine here.
			this.DestroyCoroutine(ref cineAnimationCoroutine);

			if (crossfade)
			{
				// After fading in, the loop waits one full clip length before it starts replaying.
				float blend = Mathf.Min(BLEND_DURATION, aClip.length * .4f);
				CrossfadeTo(aClip.name, blend);

				yield return new WaitForSeconds(aClip.length);
			}

			LevelScheduler levelScheduler = Singleton<LevelScheduler>.Instance;

			// The clip is replayed once per clip length while the scheduler reports a cinematic.
			// Without a LevelScheduler the loop ends right after the optional fade.
			if (levelScheduler)
			{
				while (levelScheduler.IsPlayingCinematic())
				{
					cineSimpleAnimation.Play(aClip.name);
					yield return new WaitForSeconds(aClip.length);
				}
			}
		}

		private void DisplayAllSimpleCineStates()
		{
			foreach (SimpleAnimation.State aState in cineSimpleAnimation.GetStates())
			{
			}
		}

		#region Set up before Cinematics

		[Header("Animator")]
		[SerializeField]
		public UnityEngine.SkinnedMeshRenderer headSkinnedMeshRenderer;
		[SerializeField]
		protected internal Transform characterTransform;
		[SerializeField]
		public Animator characterAnimator;

		private RuntimeAnimatorController originalAnimator;

		/// <summary>
		/// Null until the first cinematic clip list is played, and destroyed again by
		/// StopCineAnimationCoroutine(true); every use tests it through Unity's bool conversion.
		/// </summary>
		internal          SimpleAnimation                cineSimpleAnimation;
		internal          AnimationPlayableOutput        cineAnimationOutput;
		private           AnimationClipPlayable          _clipPlayable;
		/// <summary>
		/// Handles shared by the sequencing and looping coroutines; the Stop/Destroy helpers take
		/// them by reference.
		/// </summary>
		internal          Coroutine                      cineAnimationCoroutine;
		internal          Coroutine                      cineAnimationLoopOnLastCoroutine;
		private           AnimationClip                  lastPauseClip;

		public UnityEngine.SkinnedMeshRenderer GetHeadSkinnedMeshRenderer()
		{
			return headSkinnedMeshRenderer;
		}

		[Header("Balloons")]
		[SerializeField]
		public Transform balloonAnchor;

		/// <summary>
		/// Set only by CreateDialogBalloon from a named child and cleared at the start of each
		/// call; while set it replaces balloonAnchor for positioning.
		/// </summary>
		private Transform balloonAnchorOverrideTransform;
		private Balloon   _balloon;

		[HideInInspector]
		public CinematicDialogBehaviour _balloonOrigin;

		// Audio
		protected internal AudioMixerGroup audioMixerGroup;

		public CharacterVoicePack voicePack;


		#region Highlight

		private MultipleInstancedMaterialControl _materialControlers;

		/// <summary>
		/// Lazy lookup: Unity's bool conversion also treats a destroyed component as missing, so
		/// the component is fetched again in that case.
		/// </summary>
		private MultipleInstancedMaterialControl materialControlers
		{
			get
			{
				if (!_materialControlers)
				{
					_materialControlers = GetComponent<MultipleInstancedMaterialControl>();
				}

				return _materialControlers;
			}
			set => _materialControlers = value;
		}

		public void OnPointerEnter()
		{
			GameParameters gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
			// Fade strength and speed come from the shared GameParameters asset, so every
			// character highlights the same way.
			materialControlers.FadeInEmission(gameParameters.materialHighlightEmission, gameParameters.materialHighlightFadeSpeed);
		}

		public void OnPointerExit()
		{
			GameParameters gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
			materialControlers.FadeOutEmission(gameParameters.materialHighlightEmission, gameParameters.materialHighlightFadeSpeed);
		}

		public void HighlightBlink()
		{
			materialControlers.HighlightBlink();
		}

		public virtual void StopHighlightBlink()
		{
			materialControlers.StopHighlightBlink();
		}

		#endregion


		[Header("Outfits")]
		[Space(6)]
		public CustomerOutfit[] outfits;

#endregion

		[Header("Facial Expression")]
		protected int                     facialExpressionBlendStartTime;
		protected FacialExpression.Settings previousFacialExpression;
		protected FacialExpression.Settings currentFacialExpression;
		protected FacialExpression.Settings blendingFacialExpressionSettings;
		protected float                   eyeBlendShapeWeight;
		
		[Header("Mouth Movement Parameters")]
		protected bool overrideMouthMovement;
		protected int  moveMouthEndTime;

		protected const float blendShapeEyesOpened = 0f;
		protected const float blendShapeEyesClosed = 100f;

		#region Tick

		private Vector3? lookAtOverride;
		private bool     warnedAboutMouth;

		public System.Action onTick;

		/// <summary>
		/// Each frame needs a LevelScheduler and an Animator. Culling is forced to AlwaysAnimate,
		/// so off-screen characters keep animating.
		/// </summary>
		public void Update()
		{
			LevelScheduler levelScheduler = Singleton<LevelScheduler>.Instance;
			if (!levelScheduler)
			{
				return;
			}

			if (!characterAnimator)
			{
				return;
			}

			if (characterAnimator.cullingMode != AnimatorCullingMode.AlwaysAnimate)
			{
				characterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}

			// In a minigame the Animator is disabled unless AnimateInMinigames is set, and the
			// early return also skips parameters, balloon following and onTick. The Animator is
			// re-enabled on the first frame after the minigame.
			if (
				!AnimateInMinigames &&
				levelScheduler.IsInMinigame())
			{
				characterAnimator.enabled = false;
				return;
			}

			if (!characterAnimator.enabled)
			{
				characterAnimator.enabled = true;
			}


			UpdateAnimatorParameters();

			// Unity's overloaded equality treats a destroyed balloon as null here as well.
			if (_balloon != null)
			{
				UpdateBalloonPosition();
			}

			onTick?.Invoke();
		}

		#endregion

		#region LookAt

		public float GetRotateSpeed()
		{
			// Example: the default 1600 deg/s becomes 800 deg/s while a cinematic plays.
			if (Singleton<LevelScheduler>.Exists() &&
			    Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
			{
				return rotateSpeed / 2.0f;
			}

			return rotateSpeed;
		}

		public void SetRotateSpeed(float value)
		{
			rotateSpeed = value;
		}

		/// <summary>
		/// Turns only about the vertical axis, because the target is flattened to the character's
		/// height. Targets nearer than 0.1 units (sqrMagnitude 0.01) are ignored. Returns false on
		/// a frame in which it rotated and true when already facing the target or too close.
		/// Example: 1600 deg/s at a 1/60 s frame turns at most about 26.7 degrees.
		/// </summary>
		private bool LookAtPosition(Vector3 position, bool immediate = false)
		{
			// Prevent from looking up or down
			position.y = characterTransform.position.y;

			// Get characterTransform forward
			Vector3 characterTransformDirection = position - characterTransform.position;
			characterTransformDirection.y = 0;

			if (characterTransformDirection.sqrMagnitude > 0.01f)
			{
				// Get required look at orientation
				Quaternion targetRotation    = Quaternion.LookRotation(characterTransformDirection);
				Quaternion characterRotation = characterTransform.rotation;

				if (targetRotation != characterRotation)
				{
					characterTransform.rotation =
						immediate
							? targetRotation
							: Quaternion.RotateTowards(characterRotation, targetRotation, Time.deltaTime * GetRotateSpeed());

					return false;
				}
			}

			return true;
		}

#endregion

#region Balloon

		public DialogBalloon CreateDialogBalloon(BalloonParameters.BalloonPointer pointer,
		                                         string                           textValue,
		                                         string                           overrideAnchor = "",
		                                         DialogBalloon                    prefab         = null)
		{
			// The override is cleared first, so an anchor requested for an earlier balloon does
			// not carry over when overrideAnchor is empty.
			balloonAnchorOverrideTransform = null;
			CloseBalloon();

			if (!string.IsNullOrEmpty(overrideAnchor))
			{
				OverrideBalloonAnchorPosition(overrideAnchor);
			}

			// The field is written directly, bypassing the Balloon setter, so no pop-up sound
			// plays here; the cast throws if the manager returns some other Balloon type.
			_balloon = Singleton<BalloonManager>.Instance.CreateDialogBalloon(GetBalloonAnchorPosition(), pointer, textValue, prefab);
			return (DialogBalloon) _balloon;
		}

		public void CloseBalloon()
		{
			// Only asks the balloon to close and keeps the reference; HasBalloon reports false
			// once the Unity object has been destroyed.
			if (_balloon != null)
			{
				_balloon.Close();
			}
		}

		public bool HasBalloon()
		{
			// Uses Unity's bool conversion, so it is false for both null and destroyed balloons.
			return _balloon;
		}

		public Balloon GetBalloon()
		{
			return _balloon;
		}

		private void OverrideBalloonAnchorPosition(string overrideAnchor)
		{
			// Searches the whole hierarchy under this character by name. On a miss it logs a
			// warning and falls back to balloonAnchor.
			Transform anchor = transformCached.FindRecursive(overrideAnchor);
			if (anchor)
			{
				balloonAnchorOverrideTransform = anchor;
				return;
			}

			Debug.LogWarning("Could find override anchor named " + overrideAnchor + ". Using default balloon anchor instead");
			balloonAnchorOverrideTransform = null;
		}

		public Vector3 GetBalloonAnchorPosition()
		{
			if (balloonAnchorOverrideTransform != null)
			{
				return balloonAnchorOverrideTransform.position;
			}

			return balloonAnchor.position;
		}

		public Transform GetBalloonAnchor()
		{
			return balloonAnchor;
		}

		public void PlaySFX(SFX sfx)
		{
			SFXSingletonPlayer.StaticPlay(sfx, audioMixerGroup);
		}

		/**
		 * Update the balloon position to follow the anchor if it's a position-balloon
		 */
		public void UpdateBalloonPosition()
		{
			// Moves the balloon's parent canvas to the anchor's x and y. With onCamera the canvas
			// keeps its own z; otherwise it takes the anchor's z.
			if (_balloon && _balloon.parentCanvas)
			{
				// When zPosition == onCamera, put the balloon zPosition to camera zPosition
				// Else, get balloon transform position
				float balloonZPosition =
					_balloon.zPosition == Balloon.zPositionEnum.onCamera
						? _balloon.parentCanvas.transform.position.z
						: GetBalloonAnchorPosition().z;

				// Get the Vector balloon position
				var balloonPosition = new Vector3(GetBalloonAnchorPosition().x,
				                                  GetBalloonAnchorPosition().y,
				                                  balloonZPosition);

				_balloon.parentCanvas.transform.position = balloonPosition;
			}
		}
#endregion

		private void LateUpdate()
		{
			// The order matters: BlinkEye only raises weights above those the expression has just
			// applied, and the mouth curve is written last. Rotation follows, so LookAtPosition
			// overrides any root rotation from the animation.
			FacialExpressionFunction();
			EyeBlinkFunction();
			MoveMouthFunction();

			if (characterTransform)
			{
				UpdateLookAtOrientation();
			}
		}

		private void UpdateLookAtOrientation()
		{
			// The offset direction from OffsetLookAt takes priority over the plain target; both
			// turn gradually at GetRotateSpeed.
			if (lookAtOverride != null)
			{
				LookAtPosition((Vector3) lookAtOverride, false);
			}
			else if (lookAtTarget != null)
			{
				LookAtPosition((Vector3) lookAtTarget);
			}
		}

		[Conditional("UNITY_EDITOR")]
		private void ShowLookAtPosition(Vector3? position, Color color)
		{
			if (position != null)
			{
				Vector3 origin = characterTransform.position;
				var    target = (Vector3) position;

				// Draw forward
				var dir = target - origin;
				dir.y = 0.0f;
				dir.Normalize();
			}
		}

#region Animator Functions

		public void BlendInFacialExpression(FacialExpression facialExpression)
		{
			if (!facialExpression)
			{
				return;
			}

			BlendInFacialExpressionSettings(facialExpression.settings);
		}

		/// <summary>
		/// Takes a snapshot of the current expression (read from the mesh if none is set) as the
		/// start of the blend, and records the start time in integer milliseconds;
		/// FacialExpressionFunction advances the blend.
		/// </summary>
		public void BlendInFacialExpressionSettings(FacialExpression.Settings facialExpressionSettings)
		{
			if (facialExpressionSettings == null)
			{
				return;
			}

			SetPreviousFacialExpression();

			blendingFacialExpressionSettings = facialExpressionSettings;
			facialExpressionBlendStartTime   = (int) (Time.time * 1000.0f);
		}

		public void SetCurrentFacialExpressionSettings(FacialExpression.Settings facialExpressionSettings)
		{
			// Applies at once and cancels any blend in progress.
			SetPreviousFacialExpression();

			currentFacialExpression          = facialExpressionSettings;
			blendingFacialExpressionSettings = null;
		}

		public void ClearCurrentFacialExpression()
		{
			// While current is null FacialExpressionFunction writes nothing, so the mesh keeps its
			// last weights; a later blend rebuilds the start from the mesh through
			// SetPreviousFacialExpression.
			previousFacialExpression = currentFacialExpression;
			currentFacialExpression  = null;
		}

		protected void SetPreviousFacialExpression()
		{
			if (currentFacialExpression == null)
			{
				currentFacialExpression = GenerateFacialExpressionSettingsFromSkinnedMesh();
			}

			previousFacialExpression = currentFacialExpression;
		}

		public FacialExpression.Settings GetCurrentFacialExpressionSettings()
		{
			return currentFacialExpression;
		}

		public FacialExpression.Settings GenerateFacialExpressionSettingsFromSkinnedMesh()
		{
			return FacialExpression.Settings.GetSettingsFromSkinnedMesh(headSkinnedMeshRenderer);
		}

		protected void FacialExpressionFunction()
		{
			if (currentFacialExpression == null)
			{
				return;
			}

			if (blendingFacialExpressionSettings != null)
			{
				if (previousFacialExpression == null)
				{
					previousFacialExpression = GenerateFacialExpressionSettingsFromSkinnedMesh();
				}

				// Blend progress is elapsed milliseconds over facialExpressionBlendDuration.
				// Example: 250 ms into a 500 ms blend gives t = 0.5. The blend ends on the first
				// frame past the duration, and current keeps the last interpolated values.
				int currentTime = (int) (Time.time * 1000.0f);
				currentFacialExpression =
					FacialExpression.Settings.Lerp
						(previousFacialExpression,
						 blendingFacialExpressionSettings,
						 (currentTime - facialExpressionBlendStartTime) / (float) characterParameters.facialExpressionBlendDuration);

				if (currentTime > facialExpressionBlendStartTime + characterParameters.facialExpressionBlendDuration)
				{
					blendingFacialExpressionSettings = null;
				}
			}

			// Reapplied every frame, so expression weights overwrite whatever the Animator set on
			// these blend shapes.
			currentFacialExpression.ApplyToSkinnedMesh(headSkinnedMeshRenderer);
		}

		protected  void  EyeBlinkFunction()
		{
			if (!characterParameters ||
			    !autoEyeBlinkEnabled)
			{
				return;
			}

			if (!headSkinnedMeshRenderer)
			{
				Debug.LogError(gameObject.name + " has no headSkinnedMeshRenderer");
			}

			// A missing renderer or mesh counts as zero blend shapes, so BlinkEye logs an error
			// for each eye index every frame.
			int blendShapeCount = headSkinnedMeshRenderer &&
			                      headSkinnedMeshRenderer.sharedMesh
				                      ? headSkinnedMeshRenderer.sharedMesh.blendShapeCount
				                      : 0;

			BlinkEye(blendShapeCount, characterParameters.blinkRightIndex);
			BlinkEye(blendShapeCount, characterParameters.blinkLeftIndex);
		}

		private void BlinkEye(int blendShapeCount, int index)
		{
			if (blendShapeCount > index)
			{
				// Writes only when the blink weight exceeds the shape's current weight, so a blink
				// never reopens eyes that an expression has closed further.
				if (eyeBlendShapeWeight > headSkinnedMeshRenderer.GetBlendShapeWeight(index))
				{
					headSkinnedMeshRenderer.SetBlendShapeWeight(index, eyeBlendShapeWeight);
				}
			}
			else
			{
				Debug.LogError("Character " + name + " has only " + blendShapeCount +
				               " blend shapes but tries to blink eye using index " + index + " from parameters " + characterParameters.name);
			}
		}

		protected IEnumerator EyeBlinkCoroutine()
		{
			var endOfFrameDelay = new WaitForEndOfFrame();
			var nextBlinkTime   = NextBlinkTime();

			// Checks once per end of frame. A blink runs to completion before the next one is
			// scheduled, and turning auto blink off only delays the next blink.
			while (true)
			{
				if (autoEyeBlinkEnabled &&
				    Time.time >= nextBlinkTime)
				{
					yield return EyeBlink();
					nextBlinkTime = NextBlinkTime();
				}

				yield return endOfFrameDelay;
			}
		}

		protected IEnumerator EyeBlink()
		{
			var    endOfFrameDelay             = new WaitForEndOfFrame();
			// Durations are in milliseconds. Example: 200 ms with eyeClosingPercentage 0.4 gives
			// 80 ms closing and 120 ms opening.
			int    eyeBlinkDuration            = characterParameters.eyeBlinkDuration.Value;
			int    currentEyeClosingDuration   = (int) (eyeBlinkDuration * characterParameters.eyeClosingPercentage);
			int    currentEyeOpeningDuration   = (int) (eyeBlinkDuration * (1 - characterParameters.eyeClosingPercentage));

			int current = (int) (Time.time * 1000.0f);

			int endOfEyeClosingTime = current + currentEyeClosingDuration;
			int endOfEyeOpeningTime = current + eyeBlinkDuration;

			while (current < endOfEyeClosingTime)
			{
				// The fraction is the time left in the closing phase, so the weight rises from
				// near 0 (open) toward 100 (closed). A zero closing duration skips this loop, so
				// no division happens.
				eyeBlendShapeWeight = Mathf.Lerp(blendShapeEyesClosed,
				                                 blendShapeEyesOpened,
				                                 (float) (endOfEyeClosingTime - current) / currentEyeClosingDuration);

				yield return endOfFrameDelay;
				current = (int) (Time.time * 1000.0f);
			}

			// The eye is held fully closed for one frame before opening.
			eyeBlendShapeWeight = blendShapeEyesClosed;
			yield return endOfFrameDelay;

			current = (int) (Time.time * 1000.0f);
			while (current < endOfEyeOpeningTime)
			{
				// Here the remaining fraction runs from 1 to 0, so the weight falls from near 100
				// back toward 0.
				eyeBlendShapeWeight = Mathf.Lerp(blendShapeEyesOpened,
				                                 blendShapeEyesClosed,
				                                 (float) (endOfEyeOpeningTime - current) / currentEyeOpeningDuration);

				yield return endOfFrameDelay;
				current = (int) (Time.time * 1000.0f);
			}

			eyeBlendShapeWeight = blendShapeEyesOpened;
		}

		protected  float NextBlinkTime()
		{
			// eyeBlinkFrequency is read in milliseconds: 3000 schedules the next blink 3 s after
			// now.
			return Time.time + characterParameters.eyeBlinkFrequency.Value / 1000.0f;
		}

		public void SetAutoEyeBlink(bool enabled)
		{
			autoEyeBlinkEnabled = enabled;
		}

		protected  void  MoveMouthFunction()
		{
			if (!characterParameters)
			{
				// Logged and shown on screen only once per character, because this check runs
				// every frame.
				if (!warnedAboutMouth)
				{
					var message = "MoveMouthFunction : No character parameters for mouth movement on " + name;
					Debug.LogError(message);
					CheatMessages.Display(message.InRed(), 0f);
					warnedAboutMouth = true;
				}

				return;
			}

			if (!headSkinnedMeshRenderer)
			{
				return;
			}

			if (!headSkinnedMeshRenderer.sharedMesh)
			{
				return;
			}

			if (characterParameters.mouthOpenIndex >= headSkinnedMeshRenderer.sharedMesh.blendShapeCount)
			{
				return;
			}

			if (!overrideMouthMovement)
			{
				return;
			}

			// The mouth is animated only while enabled and before its end time; reaching the end
			// time turns the override off.
			int current = (int) (Time.time * 1000.0f);
			if (moveMouthEndTime <= current)
			{
				StopMouthMovement();
				return;
			}

			// timeInCurveToEvaluate is the remaining before next interval
			float timeInCurveToEvaluate = ((int) (current * characterParameters.mouthMouvementSpeed) % 1000) / 1000.0f;
			// The phase repeats every 1000 / mouthMouvementSpeed ms. Example: speed 2 at 1250 ms
			// gives 2500 % 1000 = 500, so the curve is read at 0.5, and the curve value is written
			// directly as the weight.
			headSkinnedMeshRenderer.SetBlendShapeWeight(characterParameters.mouthOpenIndex,
			                                            characterParameters.mouthOpenAnimationCurve.Evaluate(timeInCurveToEvaluate));
		}

		public void EnableMouthMovement(int duration)
		{
			// duration is in milliseconds, measured on the same integer clock as
			// MoveMouthFunction.
			moveMouthEndTime      = (int) (Time.time * 1000.0f) + duration;
			overrideMouthMovement = true;
		}

		public void StopMouthMovement()
		{
			moveMouthEndTime      = 0;
			overrideMouthMovement = false;
		}

		#endregion

		#region BodyType

		[SerializeField]
		protected CharacterBodyType bodyType;

		public CharacterBodyType BodyType
		{
			get => bodyType;
			// Swaps the controller only when overrides are allowed; hasRun is then refreshed,
			// since the new controller may lack "run".
			set
			{
				bodyType = value;

				if (!disableOverrideController)
				{
					characterAnimator.runtimeAnimatorController = GetDefaultAnimatorController();
					CheckAvailableAnimatorProperties();
				}
			}
		}

		public bool SimpleAnimationDirty { get; set; }

		private RuntimeAnimatorController GetDefaultAnimatorController()
		{
			// The behaviour's controller wins when there is a behaviour and it supplies one;
			// otherwise the body type's controller is used.
			RuntimeAnimatorController oldController = myBehaviour ? myBehaviour.GetDefaultAnimatorController() : null;
			return myBehaviour && oldController != null ? oldController : bodyType.animationController;
		}

		#endregion

		#region Props

		[NotNull("This character won't be able to carry something without right hand")]
		public Transform rightHand;
		[NotNull("This character won't be able to carry something without left hand")]
		public Transform leftHand;

		private List<AnimationProp> props;

		public void AddProp(AnimationPropsSettings settings)
		{
			// A positive show or release time defers the work to a coroutine; otherwise the prop
			// is attached at once and nothing releases it automatically.
			if (settings.propShowTime > 0 ||
			    settings.propReleaseTime > 0)
			{
				StartCoroutine(UpdatePropVisibility(settings));
			}
			else
			{
				AddPropInternal(settings);
			}
		}

		private IEnumerator UpdatePropVisibility(AnimationPropsSettings settings)
		{
			if (settings.propShowTime > 0)
			{
				yield return new WaitForDurationInLevel(settings.propShowTime);
			}

			AddPropInternal(settings);

			if (settings.propReleaseTime > 0)
			{
				// Both times are measured from the call. Example: show 1 and release 3 attach at 1
				// and release at 3.
				yield return new WaitForDurationInLevel(settings.propReleaseTime - settings.propShowTime);
				ReleaseProp(settings);
			}
		}

		private void AddPropInternal(AnimationPropsSettings settings)
		{
			// With characterShouldHaveIt the prop is looked up by prefab in this character's own
			// list; otherwise the manager supplies one, possibly reusing an existing instance.
			AnimationProp aProp = settings.characterShouldHaveIt
				                      ? props.Find(p => p.prefab == settings.propPrefab)
				                      : AnimationsPropsManager.GetProp(settings.propPrefab, settings.pickupExistingOne);

			// Removing the prop from its previous carrier first, even when that carrier is this
			// character, keeps any single prop in one list at a time.
			if (aProp.carrier)
			{
				aProp.carrier.props.Remove(aProp);
			}

			aProp.locked  = settings.lockOnCharacter;
			aProp.carrier = this;
			props         = props ?? new List<AnimationProp>();
			props.Add(aProp);
			Transform parent = settings.rightHand ? rightHand : leftHand;
			if (!parent)
			{
				parent = transform;
			}

			// Parented keeping local values, then reset onto the hand, or onto the character root
			// when that hand is unassigned.
			aProp.transform.SetParent(parent, false);
			aProp.transform.Reset();
			aProp.gameObject.SetActive(true);
		}

		public void ReleaseProp(AnimationPropsSettings settings)
		{
			if (props == null)
			{
				Debug.Log(name + " has no props but ReleaseProp's been called");
				return;
			}

			// Scans from the end, so only the most recently added prop with that prefab is
			// released, and only one per call.
			int index = props.Count;

			while (--index >= 0)
			{
				AnimationProp aProp = props[index];
				if (aProp.prefab == settings.propPrefab)
				{
					if (settings.keepInSceneAfterRelease)
					{
						aProp.Drop();
					}
					else
					{
						AnimationsPropsManager.ReleaseProp(aProp);
					}

					props.RemoveAt(index);
					return;
				}
			}
		}

		#endregion


		#region Animation

		public static GameObject LoadCharacter(GameObject characterPrefab,
		                                       Transform  parent,
		                                       params Type[] components)
		{
			GameObject character = null;

			// character starts null, so a fresh instance is always created.
			if (!character)
			{
				character = Instantiate(characterPrefab, parent, false);
			}

			// Copying the prefab name drops the "(Clone)" suffix that Instantiate adds.
			character.name = characterPrefab.name;

			foreach (Type component in components)
			{
				character.EnsureExists(component);
			}

			character.transform.ResetPositionAndRotation();

			return character;
		}

		public void SetAnimatorController(RuntimeAnimatorController controller)
		{
			GetAnimator().runtimeAnimatorController = controller;
			CheckAvailableAnimatorProperties();
		}

		public void ShowOutline(bool show)
		{
			var meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer meshRenderer in meshes)
			{
				// In play mode .material gives each renderer its own material copy; in edit mode
				// the shared material asset is changed for every user. The width is 0.03 or 0.
				if (Application.isPlaying)
				{
					meshRenderer.material.SetFloat(outlineWidthHash, show ? outlineWidth : 0);
				}
				else
				{
					meshRenderer.sharedMaterial.SetFloat(outlineWidthHash, show ? outlineWidth : 0);
				}
			}
		}

		#endregion

		#region Navigation

		public IEnumerator FollowPoints(AnchorReference points, float speed, bool reverse = false)
		{
			int last = points.Count - 1;

			for (int i = 0; i <= last; i++)
			{
				// Reverse walks from the last point to the first; the event still reports the real
				// index of the point reached.
				int pointIndex = reverse ? last - i : i;

				yield return MoveTo(points[pointIndex], speed);
				GameEventSystem.Events.characterReachesPoint.Invoke(new FollowPointsEventParams {pointIndex = pointIndex, character = this, reverse    = reverse});
			}
		}

		public IEnumerator MoveTo(AnchorPoint anchorPoint, float speed)
		{
			// A speed of zero or less returns at once without moving, turning or setting run.
			if (speed <= 0)
			{
				yield break;
			}

			PlaneProj planeProj = Singleton<PlaneProj>.Instance;
			lookAtTarget = anchorPoint.WorldPosition;
			run          = true;

			Vector3 start = planeProj.WorldToNavmesh(transform.position);
			Vector3 end   = anchorPoint.NavMeshPosition;

			// Travel is linear in navmesh space and projected back to world space each frame.
			// Example: 6 units at speed 3 takes 2 s of level time. Time is added after each yield,
			// so the first frame sits at the start point.
			float duration = (end             - start).magnitude / speed;
			float time     = 0;
			while (time < duration)
			{
				transform.position = planeProj.NavmeshToWorld(Vector3.Lerp(start, end, time / duration));
				yield return null;
				time               += LevelScheduler.FloatLevelDeltaTime(myBehaviour);
			}

			run                = false;
			// Snaps exactly onto the anchor's world position, removing any projection or last-step
			// error.
			transform.position = anchorPoint.WorldPosition;
		}

		#endregion

		#region OrientationHistory

		/// <summary>
		/// The capacity of 3 is only initial; the stack grows with every push.
		/// </summary>
		Stack<Vector3> orientationStack = new Stack<Vector3>(3);

		public void PushOrientation()
		{
			// With no target, pushes a point ahead of the character; the distance reuses
			// blendShapeEyesClosed, so it is 100 units.
			Vector3 target = lookAtTarget ?? (characterTransform.position +
			                                  characterTransform.forward * blendShapeEyesClosed);

			orientationStack.Push(target);
		}

		public void PopOrientation()
		{
			if (orientationStack.Any())
			{
				// Goes through the lookAtTarget setter, so restoring an orientation also clears
				// any offset.
				lookAtTarget = orientationStack.Pop();
			}
		}

		#endregion

		#region FieldOfView

		public void OffsetLookAt(float angleDegree, string forAnim)
		{
			// Angles under 0.001 degrees clear the override and return to the plain target.
			if (Mathf.Abs(angleDegree) < 0.001f)
			{
				lookAtOverride = null;
				return;
			}

			float turnAngle = angleDegree * Mathf.Deg2Rad;

			Vector3 center = characterTransform.position;
			if (lookAtTarget == null)
			{
				// A missing target becomes a point one unit ahead; assigning it clears the
				// override, which is rebuilt below.
				lookAtTarget = center + characterTransform.forward;
			}

			Vector3 target = lookAtTarget.Value;
			float   cosAng = Mathf.Cos(turnAngle);
			float   sinAng = Mathf.Sin(turnAngle);
			float   relx   = target.x - center.x;
			float   relz   = target.z - center.z;

			// Rotates the target's XZ offset about the character. Example: 90 degrees turns a
			// target straight ahead (0, 0, 1) into (1, 0, 0), a turn to the right. The offset is
			// always taken from the unchanged lookAtTarget, so repeated calls do not add up.
			var directionRotated = new Vector3(relx * cosAng + relz * sinAng, 0, -relx * sinAng + relz * cosAng);

			lookAtOverride = center + directionRotated;
		}

		#endregion
	}
}
