/*
 * When a shift starts, Initialize loads the director controller. It then either lets the
 * appearances timer call AskToTellStory or, with no appearances, asks after the delay. Asking
 * opens a balloon and enables the pointer, and a click raises objectiveClicked, which closes the
 * request. Work plays the cinematic chosen by storyIndex through the director, raises the story
 * start and finish events and updates progress. It then either resumes the appearances timer for
 * another story or ends with success. With canFail, any objective failure activates failTellStory
 * and ends this one.
 */
using ALSATO.StateParams;
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.Core.Extension;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

namespace ALSATO
{
	[RequireComponent(typeof(TellStoryDirectorController), typeof(UnityEngine.Playables.PlayableDirector))]
	public class TellStoryObjective : BaseObjective
	{
		[AnchorRef(iconName = "balloon")]
		[SerializeField]
		public AnchorReference balloonPoint;


		[SerializeField]PlayableDirector director;
		[HideInInspector]
		[SerializeField]
		PlayableAsset[] cinematics;

		public MultipleAppearanceParameters appearances;

		[SerializeField]bool noPointerReaction = false;

		[SerializeField]bool isFailTellStory = false;
		TellStoryDirectorController directorController;
		[HideInInspector]
		public bool multipleStories;
		bool isAskingToTell;
		ObjectiveBallon objectiveBalloon;
		public bool lowPassMusic = true;
		int progressCount;
		[HideInInspector]
		public int storyIndex;

		/// <summary>
		/// At least 1, so progress is divided by a positive number even with no appearances.
		/// </summary>
		public override int MaxCount
		{
			get
			{
				if (appearances.Count <= 0)
					return 1;
				return appearances.Count;
			}
		}
		bool IsAskingToTellStory
		{
			get => isAskingToTell;
			// Opening needs a pointable. When asked without one, the else branch runs and only
			// closes any balloon. The balloon anchor wraps through balloonPoint by storyIndex, and
			// the pointer's enabled state follows the flag.
			set
			{
				if (isAskingToTell == value)
					return;
				if (value && pointable)
				{
					GameEventSystem.Events.tellStoryAsked.Invoke();
					if (balloonPoint == null)
						Debug.LogError(name + " has not BalloonPoint set.");
					else
						objectiveBalloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(balloonPoint.Modulo(storyIndex).WorldPosition, this, canFail);
				}
				else
				{
					if (objectiveBalloon)
						objectiveBalloon.Close();
					objectiveBalloon = null;
				}
				if (pointable)
					pointable.enabled = value;
				isAskingToTell = value;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			directorController = GetComponent<TellStoryDirectorController>();
			using (GameEventSystem.Context(this))
			{
				var events = GameEventSystem.Events;
				events.startOfShift.AddListener(StartObjective);
				events.objectiveClicked.AddListener(OnObjectiveClicked);
				// The failure listener exists only when canFail is set at enable time.
				if (canFail)
					events.objectiveFailed.AddListener(OnObjectiveFailed);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		void OnObjectiveClicked(BaseObjective objective)
		{
			if (objective != this)
				return;
			SetPointerReaction(0);
			IsAskingToTellStory = false;
		}

		void OnObjectiveFailed(BaseObjective arg0)
		{
			// The argument is not checked, so a failure of any objective triggers this.
			failTellStory.gameObject.SetActive(true);
			failTellStory.StartObjective(null);
			End(false);
			LaunchTellStory();
		}

		public override void OnClicked()
		{
			if (IsAskingToTellStory)
			{
				LaunchTellStory();
				OnClickedSFX();
			}
		}

		public void LaunchTellStory()
		{
			GameEventSystem.Events.objectiveClicked.Invoke(this);
		}

		public override void StartObjective(Level level)
		{
			Initialize();
		}

		protected override void Initialize()
		{
			base.Initialize();
			directorController.Load();

			IsAskingToTellStory = false;

			progressCount = 0;
			storyIndex = 0;
			if (pointable)
				pointable.enabled = false;
			else noPointerReaction = true;

			if (appearances.Count > 0)
			{
				appearances.show += AskToTellStory;
				StartCoroutine(appearances.Tick());
			}
			else
				StartCoroutine(DelayedStart(appearances.Delay));
		}

		public override void End(bool success)
		{
			base.End(success);

			if (directorController)
				directorController.Unload();
		}

		IEnumerator DelayedStart(int appearancesDelay)
		{
			if (appearancesDelay > 0)
				yield return new WaitForDurationInLevel(appearancesDelay);
			IsAskingToTellStory = true;

			// Nothing can be clicked, so the story is launched right away.
			if (!pointable)
				LaunchTellStory();
		}

		public void AskToTellStory()
		{
			// The timer stays paused until Work resumes it after the story.
			appearances.SetPause(true);
			IsAskingToTellStory = true;
		}

		public void LaunchWork()
		{
			StartCoroutine(Work(null));
		}

		public override IEnumerator Work(CharacterBehaviour worker)
		{
			if (lowPassMusic)
				Singleton<MusicManager>.Instance.LowPassMusic(800);
			progressCount++;
			GameEventSystem.Events.tellStoryStarted.Invoke();
			// storyIndex wraps over cinematics. A zero-duration asset only waits one frame.
			if (cinematics.Modulo(storyIndex).duration > 0)
			{
				var wait = new WaitForPlayableEnd(director, cinematics.Modulo(storyIndex));
				// Waits until the director's time moves off 0, so keepWaiting is not checked
				// before playback has begun.
				while (director.time == 0)
					yield return null;
				yield return wait;
			}
			else
				yield return new WaitForEndOfFrame();
			if (isFailTellStory)
				GameEventSystem.Events.levelFailed.Invoke();

			GameEventSystem.Events.tellStoryFinished.Invoke();

			// * HACK because the defaut animation has no transition
			Hero.Instance.Character.SimpleAnimationDirty = true;

			// With MaxCount 3, the second story sets progress 2/3.
			SetProgress(progressCount / (float)MaxCount);
			storyIndex++;
			// With three appearances, the third run ends the objective unless multipleStories or
			// isFailTellStory keeps the timer going.
			if (storyIndex < appearances.Count || multipleStories || isFailTellStory)
				appearances.SetPause(false);
			else
				End(true);
		}

		public override BaseParam[] CreateStateParams()
		{
			return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
		}

		public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
		{
			// Hero points wrap by storyIndex like the cinematics and balloon anchors.
			return heroPoints.Modulo(storyIndex);
		}

		public bool HasCinematics()
		{
			if (cinematics != null)
				return cinematics.Any((asset) => asset);
			return false;
		}
		public PlayableAsset[] GetCinematics()
		{
			return cinematics;
		}

		[ELRENOR.CheatFunction(ELRENOR.CheatCategory.InGame, true)]
		private static void TellNextStory()
		{
			var object_to_search = FindObjectOfType<TellStoryObjective>();
			if (!object_to_search)
				return;
			object_to_search.AskToTellStory();
		}

		public override void OnPointerEnter()
		{
			base.OnPointerEnter();

			// * Accept pointer reaction only if we were already pressed
			if (pointable.isPressed)
				SetPointerReaction(1);
		}
		void SetPointerReaction(float f)
		{
			if (noPointerReaction)
				return;
			// f 0 restores scale one, and f 1 applies the pressed scale.
			pointable.transformCached.localScale = Vector3.Lerp(Vector3.one, ScriptableObjectSingleton<GameParameters>.Instance.itemButtonScaleOnPressed, f);
		}

		public override void OnPointerExit()
		{
			base.OnPointerExit();
			SetPointerReaction(0);
		}

		public override void OnPointerPressed()
		{
			base.OnPointerPressed();
			SetPointerReaction(1);
		}

		public override void OnPointerReleased()
		{
			base.OnPointerReleased();
			SetPointerReaction(0);
		}
	}
}
