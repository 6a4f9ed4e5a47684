/*
 * When a shift starts, Initialize builds a state machine on the cinematic character that begins in
 * WaitToRunState. Each state plays an animation or walks a navmesh path, then calls back into the
 * objective, which sets moveToParam and switches state. Clicking the character while it runs away
 * stops it so it waits for the hero. The hero's Work sets heroIsWorking, the talk animation plays,
 * Count rises and the character walks back to repeat the loop. Reaching maxCount sends it to rest
 * and ends with success, while reaching the last path anchor ends with failure and hides the
 * character.
 */
using System.Collections;
using ALSATO.StateParams;
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.Core.Extension;
using Prime31.StateKit;
using UnityEngine;
using ALSATO.LevelScheduling;

namespace ALSATO
{
	/// <summary>
	/// Objective where a character runs off along a path unless clicked, then waits for the hero, talks to them and goes back to its position
	/// </summary>
	public class StayAlertObjective : BaseObjective
	{
		[Header("StayAlertObjective")]
		[AnchorRef(iconName = "AngryArrow", mustBeOnNavmesh = true)]
		[SerializeField]
		AnchorReference gotoTarget;
		[SerializeField]
		float characterSpeed = 3;
		[SerializeField]
		float heroOffsetToTalk = -0.75f;
		[SerializeField]
		TimedAnimation movingAnimation;
		[SerializeField]
		TimedAnimation waitingToRunAnimation;
		[SerializeField]
		TimedAnimation talkToHeroAnimation;
		[SerializeField]
		TimedAnimation waitForHeroAnimation;
		[SerializeField]
		TimedAnimation idleAnimation;

		[NotNull("Missing object reference for property.")]
		[SerializeField]CinematicCharacter character;
		[SerializeField]int maxCount;

		/// <summary>
		/// Driven from Update with level delta time. It is set to null when the character runs
		/// away, which stops all further updates.
		/// </summary>
		SKStateMachine<CharacterBehaviour> machine;
		/// <summary>
		/// Target for the next GotoState. Each GotoState copies it in begin, so it must be set
		/// before changing to any of them.
		/// </summary>
		MoveToParam moveToParam;

		/// <summary>
		/// Reused talk point whose screen offset places the hero beside the character. It is
		/// repositioned on every GetNearestCharacterPoint call.
		/// </summary>
		AnchorPoint heroPoint;
		/// <summary>
		/// True only while the hero's Work coroutine runs. WaitForHeroState polls it to end its
		/// wait.
		/// </summary>
		bool heroIsWorking;

		public override int MaxCount => maxCount;

		Vector3 originalPosition;
		int _count;
		/// <summary>
		/// Number of completed talks. The setter clamps to 0..maxCount, ignores unchanged values,
		/// reports the fraction as progress and ends with success at maxCount. With maxCount 3,
		/// going from 2 to 3 sets progress 1 and calls End(true).
		/// </summary>
		private int Count
		{
			get => _count;
			set
			{
				value = Mathf.Clamp(value, 0, maxCount);
				if (_count == value)
					return;
				_count = value;
				SetProgress(_count / ((float)maxCount));
				if (_count == maxCount)
					End(true);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Registered under this object, so UnregisterFromAllEvents in OnDisable removes it.
			GameEventSystem.Events.startOfShift.AddListener(StartObjective, this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		public override void StartObjective(Level level)
		{
			Initialize();
		}

		protected override void Initialize()
		{
			base.Initialize();

			heroIsWorking = false;
			previousProgress = 1;

			character.Speed = characterSpeed;
			character.gameObject.SetActive(true);

			heroPoint = new AnchorPoint() { ScreenOffset = new Vector2(heroOffsetToTalk, 0) };
			InitStateMachine();
			InitPosition();
			InitPointable();
		}

		private void InitPosition()
		{
			// The transform position is read as a screen-plane point and projected to world space.
			// The result becomes both the character's position and the target for returning and
			// resting.
			originalPosition = Singleton<PlaneProj>.Instance.ScreenToWorld(character.transform.position);
			character.transform.position = originalPosition;
		}

		private void InitPointable()
		{
			pointable = character.GetComponentInChildren<ELRENOR.DynamicPointable>(true);
			pointable.OnPointerClicked.AddListener(OnClicked);
			pointable.OnPointerEnter.AddListener(OnPointerEnter);
			pointable.OnPointerExit.AddListener(OnPointerExit);
			pointable.OnPointerPressed.AddListener(OnPointerPressed);
			pointable.OnPointerReleased.AddListener(OnPointerReleased);
			// Kept off until RunAwayState makes the character clickable.
			pointable.enabled = false;
		}

		void InitStateMachine()
		{
			// WaitToRunState is the starting state, so the cycle opens with the wait-to-run
			// animation.
			machine = new SKStateMachine<CharacterBehaviour>(character, new WaitToRunState(waitingToRunAnimation, this));
			machine.addState(new RunAwayState(RanAway, this));
			machine.addState(new GoBackState(ArrivedBackToPosition, this));
			machine.addState(new GoToRestState(Idle, this));
			machine.addState(new WaitForHeroState(waitForHeroAnimation, this));
			machine.addState(new TalkToHeroState(talkToHeroAnimation, this));
			machine.addState(new RestState(idleAnimation, this));
			machine.addState(new NoopState());
		}

		void Update()
		{
			if (machine == null)
				return;
			// The flag lets ChangeState log transitions made synchronously inside machine.update;
			// it only logs, and the state still changes.
			inUpdate = true;
			machine.update(LevelScheduler.FloatLevelDeltaTime(Hero.Instance));
			inUpdate = false;
		}

		bool inUpdate;
		void ChangeState<T>() where T : ALSATO.States.CharacterState
		{
			if (inUpdate)
				Debug.LogError($"Changing state { typeof(T).Name } while in update");

			machine.changeState<T>();
		}

		void GoToRest()
		{
			moveToParam = new MoveToParam(originalPosition, NavmeshPoint.SpaceParam.WorldSpace);
			ChangeState<GoToRestState>();
		}

		void Idle()
		{
			ChangeState<RestState>();
		}

		void GoBackToStartPosition()
		{
			moveToParam = new MoveToParam(originalPosition, NavmeshPoint.SpaceParam.WorldSpace);

			// Count is raised before the check, so the talk that reaches maxCount leads to rest,
			// with End(true) already called by the setter, instead of another return trip.
			Count++;
			if (Count >= maxCount)
				ChangeState<GoToRestState>();
			else
				ChangeState<GoBackState>();
		}

		void ArrivedBackToPosition()
		{
			ChangeState<WaitToRunState>();
		}

		void RunAway()
		{
			// RunAwayState starts at anchor 0 and advances through the rest of gotoTarget itself.
			moveToParam = new MoveToParam(gotoTarget[0]);
			ChangeState<RunAwayState>();
		}

		void RanAway()
		{
			// Running the whole path is the failure outcome. Nulling machine stops Update, and the
			// character is hidden.
			End(false);
			character.Character.CloseBalloon();
			machine = null;
			character.gameObject.SetActive(false);
		}

		void WaitForHero()
		{
			ChangeState<WaitForHeroState>();
		}

		void TalkToHero()
		{
			ChangeState<TalkToHeroState>();
		}

		#region Events
		public override void OnPointerEnter()
		{
			if (IsFinished)
				return;
			character.Character.OnPointerEnter();
		}

		public override void OnPointerExit()
		{
			if (IsFinished)
				return;
			character.Character.OnPointerExit();
		}

		public override void OnClicked()
		{
			if (IsFinished)
				return;
			GameEventSystem.Events.objectiveClicked.Invoke(this);
			character.Character.HighlightBlink();
		}
		#endregion

		public override BaseParam[] CreateStateParams()
		{
			return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
		}

		public override IEnumerator Work(CharacterBehaviour worker)
		{
			if (!IsFinished)
			{
				// Held for workAnimation.duration in level time. The waiting character's animation
				// ends as soon as this turns true.
				heroIsWorking = true;
				worker.Character.work = true;
				yield return new WaitForDurationInLevel(workAnimation.duration);
				heroIsWorking = false;
			}
			// Cleared even when the objective is already finished.
			worker.Character.work = false;
		}

		public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour hero)
		{
			var proj = Singleton<PlaneProj>.Instance;

			// Re-projected on each call because the character moves, so the hero point follows its
			// current screen position.
			heroPoint.Initialize(proj.WorldToScreen(character.transform.position), proj);

			return heroPoint;
		}

		void SetInteractible(bool value)
		{
			// The balloon and clicking are available only while running away. RunAwayState turns
			// them on in begin and off in end.
			pointable.enabled = value;
			if (value)
			{
				var balloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(character.Character.GetBalloonAnchorPosition(), this, true);
				character.Character.Balloon = balloon;
			}
			else
				character.Character.CloseBalloon();
		}

		public override Vector3 MessagePosition => character.Character.GetBalloonAnchorPosition();


		abstract class AnimatedState : ALSATO.States.CharacterState
		{
			protected TimedAnimation animation;
			protected readonly StayAlertObjective owner;
			protected AnimatedState(TimedAnimation playThis, StayAlertObjective owner)
			{
				this.animation = playThis;
				this.owner = owner;
			}
			protected override bool updateInStory => false;
			protected virtual IEnumerator Wait()
			{
				yield return new WaitForDurationInLevel(animation.duration);
			}

			protected abstract void Finish();

			/// <summary>
			/// Starts the animation facing the hero and waits through Wait, which is the animation
			/// duration unless overridden. It then stops the animation and only afterwards hands
			/// control back through Finish.
			/// </summary>
			IEnumerator Play()
			{
				animation.StartPlayOn(_context.Character, Hero.Instance.transform.position);
				yield return Wait();

				yield return animation.Stop(_context.Character);
				Finish();
			}

			public override void begin()
			{
				base.begin();
				_context.SetLookAtCamera(false);
				StartCoroutine(Play());
			}

			public override void OnDeselected() { }

			public override void OnSelected() { }
		}
		class WaitForHeroState : AnimatedState
		{
			CustomYieldInstruction wait;
			public WaitForHeroState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner)
			{
			}

			protected override void Finish()
			{
				owner.TalkToHero();
			}
			protected override IEnumerator Wait()
			{
				// The waiting animation keeps going until the hero starts working here; Finish
				// then moves to the talk.
				while (!owner.heroIsWorking)
					yield return null;
			}
		}

		class TalkToHeroState : AnimatedState
		{
			public TalkToHeroState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner)
			{
			}

			protected override void Finish()
			{
				owner.GoBackToStartPosition();
			}
		}

		class WaitToRunState : AnimatedState
		{
			public WaitToRunState(TimedAnimation animation, StayAlertObjective owner) : base(animation, owner) { }
			protected override void Finish()
			{
				this.owner.RunAway();
				GameEventSystem.Events.stayAlertRunAway.Invoke();
			}
		}

		class RestState : AnimatedState
		{
			public RestState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner) { }
			/// <summary>
			/// The idle state will not end
			/// </summary>
			protected override IEnumerator Wait()
			{
				while (true)
					yield return null;
			}

			/// <summary>
			/// No op
			/// </summary>
			protected override void Finish()
			{ }
		}

		abstract class GotoState : ALSATO.States.MoveToState
		{
			protected System.Action onArrived;

			protected StayAlertObjective owner;



			protected GotoState(System.Action onArrived, StayAlertObjective owner)
			{
				this.owner = owner;
				this.onArrived = onArrived;
			}

			protected override void OnStartMoving()
			{
				owner.movingAnimation.StartPlayOn(_context.Character, Hero.Instance.transform.position);
			}

			/// <summary>
			/// Stop plays out the moving animation's stop before the arrival callback, so the next
			/// state starts only after the character has halted.
			/// </summary>
			protected override void Arrived()
			{
				StartCoroutine(Stop(onArrived));
			}

			protected IEnumerator Stop(System.Action onStopped)
			{
				yield return owner.movingAnimation.Stop(_context.Character);
				onStopped();
			}

			public override void begin()
			{
				// Copied before base.begin so the path is built toward the target the owner set
				// just before the state change.
				this.baseParam = owner.moveToParam;
				base.begin();
			}
		}

		class RunAwayState : GotoState
		{
			int currentIndex;
			public RunAwayState(System.Action onArrived, StayAlertObjective owner) : base(onArrived, owner)
			{
			}

			/// <summary>
			/// Walks gotoTarget anchor by anchor. With three anchors, arriving at 0 and 1 sets
			/// paths to 1 and 2, and arriving at 2 makes currentIndex 3, which calls base.Arrived
			/// and so RanAway.
			/// </summary>
			protected override void Arrived()
			{
				currentIndex++;
				if (currentIndex >= owner.gotoTarget.Count)
					base.Arrived();
				else
				{
					myParam = new MoveToParam(owner.gotoTarget[currentIndex]);
					InitPath();
				}
			}
			public override void begin()
			{
				currentIndex = 0;
				base.begin();

				owner.SetInteractible(true);
				// The listener receives every objectiveClicked; ObjectiveClicked filters for this
				// objective.
				using (var holder = GameEventSystem.Context(this))
				{
					holder.objectiveClicked.AddListener(ObjectiveClicked);
				}
			}
			public override void end()
			{
				base.end();

				owner.SetInteractible(false);
			}
			void ObjectiveClicked(BaseObjective objective)
			{
				// Stops the moving animation, then waits for the hero. Leaving this state runs
				// end, which closes the balloon and disables clicking.
				if (objective == owner)
					StartCoroutine(Stop(owner.WaitForHero));
			}
		}

		class GoBackState : GotoState
		{
			public GoBackState(System.Action onArrived, StayAlertObjective owner) : base(onArrived, owner)
			{
			}
		}
		class GoToRestState : GotoState
		{
			public GoToRestState(System.Action onArrived, StayAlertObjective owner) : base(onArrived, owner)
			{
			}
		}

		class NoopState : ALSATO.States.CharacterState
		{
			public override void OnDeselected() { }
			public override void OnSelected() { }
		}
	}
}
