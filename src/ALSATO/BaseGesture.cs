/*
 * Runs one gesture step of a simple game as a popup window. InitWithParams stores the parameters,
 * sets the cursor prompt, prepares the ants and the gauge, and then has the subclass create a
 * nested GestureAction that handles pointer input. That action writes its progress into
 * TotalProgress, which clamps the value, raises onGestureProgress when it changes, and hides the
 * cursor once it reaches 1. Each frame, Update asks the action whether progress has passed its
 * tolerance; if so it closes the window and raises onGestureComplete once. Until progress is full,
 * the ants loop along the path returned by GetAntPos.
 */
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI
;
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;

namespace ALSATO {
    [Serializable]
    public abstract class BaseGesture : PopupBaseWindow {
        [SerializeField]
        protected Image cursorImage;

        [SerializeField]
        protected TextMeshProUGUI countText;

        [SerializeField]
        protected GameObject ant;

        [SerializeField]
        protected SimpleGameGauge simpleGameGauge;

        [HideInInspector]
        public GestureParameters.AnimationProgressType animationProgressType;

        [SerializeField]
        protected int antCount;

        [SerializeField]
        protected float antSpeed = 10f;

        [SerializeField]
        protected Image arrowFill;

        [SerializeField]
        protected Animator gameplayAnimator;

        [SerializeField]
        [ELRENOR.LocalizedText]
        protected string dragText = "DRAG";
        [SerializeField]
        [ELRENOR.LocalizedText]
        protected string touchText = "TOUCH";
		[SerializeField]
		[ELRENOR.LocalizedText]
        protected string clickText = "CLICK";
		[SerializeField]
        [ELRENOR.LocalizedText] protected  string rubText = "RUB";

		[SerializeField] protected Image haloImage;

		[HideInInspector]
		public TimedAnimation heroAnimation;

        [FormerlySerializedAs("toleranceCursorRadius")]
        [SerializeField]
        protected float toleranceCursorDistance = 0.25f;

        TextMeshProUGUI cursorText;

        public GestureParameters Params { get; private set; }

        protected abstract void CreateGestureAction(GestureParameters parameters);

        public void InitWithParams(GestureParameters gestureParameters) {
            Params = gestureParameters;

            heroAnimation.SetClip(gestureParameters.heroAnimation);

            animationProgressType = gestureParameters.animationProgress;
            // The cursor label is looked up from the cursor's children on the first init and
            // reused on later ones.
            cursorText = cursorText ?? cursorImage.GetComponentInChildren<TextMeshProUGUI>();
            if (cursorText) {
                // Touch gestures show TOUCH on touch-capable devices and CLICK elsewhere. A
                // gesture that is both a gauge and a swipe shows RUB. Every other gesture shows
                // DRAG.
                cursorText.SetText(gestureParameters.IsTouch ? Input.touchSupported ? Localization.Localize(this.touchText) : Localization.Localize(this.clickText) : (gestureParameters.IsGauge && gestureParameters.IsSwipe ) ? Localization.Localize(this.rubText) : Localization.Localize(dragText));
            }
            // Stored squared so IsFingerInPositionToDrag can compare squared distances without a
            // square root; a distance of 0.25 becomes 0.0625.
            toleranceDistance2 = toleranceCursorDistance * toleranceCursorDistance;
            InitAnts(gestureParameters);
			InitGauge(gestureParameters);

			CreateGestureAction(gestureParameters);

			// Cleared last, so Update only starts checking completion after the gesture action has
			// been created.
			completed = false;
		}


		void InitGauge(GestureParameters parameters)
		{
			if(!simpleGameGauge) return;
			simpleGameGauge.InitWithParams(parameters, this);
		}

		/// <summary>
		/// Squared cursor tolerance, filled in by InitWithParams and read by
		/// GestureAction.IsFingerInPositionToDrag.
		/// </summary>
		float toleranceDistance2;

        public override void OnOpening()
		{
			// Reset before the base opening so every opening starts from zero progress.
			totalProgress = 0;
            base.OnOpening();
			using (var context = GameEventSystem.Context(this))
			{
				// Registered through a context tied to this window; OnClosed and OnDestroy remove
				// it with UnregisterFromAllEvents.
				context.pauseChanged.AddListener(OnPause);
			}
		}

		bool paused = false;
		public override void SetVisible(bool visible)
		{
			// While paused, the window stays hidden whatever visibility is requested.
			base.SetVisible(visible && !paused);
		}
		private void OnPause(bool pause)
		{
			paused = pause;
			SetVisible(!pause);
		}

		private void OnDestroy()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}


		public override void OnClosed()
		{
			base.OnClosed();
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		public event Action<BaseGesture> onGestureComplete;

		/// <summary>
		/// Fills the ant array only on the first call. Existing children of the template ant's
		/// parent, including the template itself, take the first slots, and clones fill the rest.
		/// For example, with antCount 5 and 2 children, slots 0 and 1 are reused and 3 clones are
		/// added.
		/// </summary>
		void InstantiateAnts() {
			Transform parent = ant.transform.parent;

			if (ants == null) {
				ants = new GameObject[antCount];
				int activeChildCount = parent.childCount;
				for (int i = 0; i < activeChildCount; ++i) {
					ants[i] = parent.GetChild(i).gameObject;
				}
				for (int i = activeChildCount; i < antCount; ++i) {
					ants[i] = Instantiate(ant.gameObject, parent);
				}
				if (parent.childCount != antCount) {
					Debug.LogError("What ? wrong ants count");
				}
			}
		}

		
		int countToGo;


		/// <summary>
		/// The "x{n}" label is updated and punched only while it is enabled, and it is hidden when
		/// the count reaches 0. A count of 0 also forces TotalProgress to 1.
		/// </summary>
		public int CountToGo
		{
			get { return countToGo; }
			set
			{
				countToGo = value;
				if (countText && countText.enabled)
				{
					countText.SetText(string.Format("x{0}", value));
					countText.enabled = value > 0;
					countText.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f),0.5f,1,0.5f);
				}
				if (countToGo == 0)
				{
					TotalProgress = 1;
				}
			}
		}

		float totalProgress;
		public float TotalProgress
		{
			get { return totalProgress; }
			protected set
			{
				// The value is clamped to the range 0 to 1. The event fires only on a real change,
				// but cursor visibility is refreshed on every set.
				value = Mathf.Clamp01(value);
				var changed = Math.Abs(totalProgress - value) > float.Epsilon;
				totalProgress = value;
				if (changed)
				{
					GameEventSystem.Events.onGestureProgress.Invoke(this);
				}
				CursorEnabled = totalProgress < 1;
			}
		}

		bool CursorEnabled
		{
			set
			{
				cursorImage.enabled = value;
				if (cursorText)
				{
					cursorText.enabled = value;
				}
			}
		}
		

		public int wantedCount;
		public bool shouldUpdateAnts;

		/// <summary>
		/// Falls back to TotalProgress until a gesture action exists.
		/// </summary>
		public virtual float AnimProgess
		{
			get
			{
				return (gestureAction == null) ? TotalProgress : gestureAction.AnimProgress;
			}
		}

		float antProgress;

		protected GestureAction gestureAction;

		/// <summary>
		/// If there is no template ant or antCount is 0 or less, shouldUpdateAnts keeps its earlier
		/// value. Otherwise touch gestures hide the ant row and skip ant updates.
		/// </summary>
		void InitAnts(GestureParameters parameters) {
			antProgress = 0;
			if (!ant) {
				return;
			}
			if (antCount <= 0) {
				return;
			}
			shouldUpdateAnts = !parameters.IsTouch;
			ant.transform.parent.gameObject.SetActive(shouldUpdateAnts);
			if (shouldUpdateAnts) {
				InstantiateAnts();
			}
		}

		GameObject[] ants;


		void UpdateAnts() {
			if (ants == null) return;

			int numberOfAnts = ants.Length;


			// Once progress is full, the whole ant row is hidden instead of moved.
			if (TotalProgress >= 1) {
				var ant = ants[0].transform.parent.gameObject;
				if (ant.activeSelf) {
					ant.SetActive(false);
				}
				return;
			}

			// antProgress is a phase that grows by antSpeed per second and wraps back to 0 after
			// passing 1.
			antProgress += antSpeed * Time.deltaTime;
			if (antProgress > 1) {
				antProgress = 0;
			}

			// The phase is divided by the ant count, so the row slides by at most one spacing per
			// cycle. With 4 ants and phase 0.5, the offset is 0.125 and the ants sit at 0.125,
			// 0.375, 0.625 and 0.875 of the path.
			var antOffset = antProgress / numberOfAnts;

			float antPos = 0;
			float antOffsetIncrease = 1f / numberOfAnts;
			// Walks from the last index down, so ants[last] takes the smallest path fraction.
			for (int i = numberOfAnts; --i >= 0;) {

				ants[i].transform.position = gestureAction.GetAntPos(antPos + antOffset);
				antPos += antOffsetIncrease;
			}
		}

		bool completed;
		public bool isComplete => completed;
		void Update() {
			if (completed) return;
			
			if (gestureAction.IsComplete(TotalProgress)) {
				// Keeps transitionState true while the cursor is still dragged, so OnDrag ignores
				// the rest of that drag.
				gestureAction.transitionState = gestureAction.CursorDraged;
				Complete();
			}

			if (gestureAction && shouldUpdateAnts) {
				UpdateAnts();
			}
		}

		/// <summary>
		/// The flag is set first so Update stops at once. The window is closed before listeners
		/// run, and SimpleGameRunner uses that callback to start the next gesture.
		/// </summary>
		void Complete() {
			completed = true;
			Close();
			if (onGestureComplete != null) {
				onGestureComplete(this);
			}
		}

		/// <summary>
		/// Releases the BaseGesture pointer block whenever the window is disabled.
		/// </summary>
		private void OnDisable()
		{
			PointerManager pointerManager = Singleton<PointerManager>.Instance;
			if (pointerManager)
			{
				pointerManager.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, false);
			}
		}

		/// <summary>
		/// Forces full progress and completes immediately, bypassing the tolerance check in
		/// IsComplete.
		/// </summary>
		public void CheatFinish() {
			TotalProgress = 1;
			Complete();
		}

		/// <summary>
		/// Base for the input handler of each gesture kind. It converts pointer positions to world
		/// space over its own RectTransform and forwards drags to the subclass only when the finger
		/// is within tolerance of the cursor. It keeps PointerManager blocked while the pointer is
		/// over the cursor or dragging it.
		/// </summary>
		protected abstract class GestureAction : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
			protected AnimationCurve increaseCurve;

			protected Vector2 fingerPosition;

			protected float gameTolerance;

			RectTransform rectTransform;
			Coroutine safetyClose;

			private void ComputeFingerPosition(Vector2 screenPos) {
				Vector3 worldpos;
				// A null camera is what RectTransformUtility expects for an overlay canvas.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(this.rectTransform, screenPos, null, out worldpos);
				fingerPosition = worldpos;
			}

			private void ComputeFingerPosition(PointerEventData eventData) {
				ComputeFingerPosition(eventData.position);
			}

			/// <summary>
			/// Decays progress by decreaseSpeed per second, never below 0, and freezes it once it
			/// is full. For example, at progress 0.6 with speed 0.5 and a 0.1 s frame, progress
			/// becomes 0.55.
			/// </summary>
			protected void UpdateGauge(float decreaseSpeed)
			{
				if (Progress >= 1) return;
				var p = Progress;
				if (p > 0)
				{
					Progress = Mathf.Max(0, p - decreaseSpeed * Time.deltaTime);
				}
			}

			/// <summary>
			/// Subclasses call this during setup. A tolerance of 0 means the default 0.8. Looping
			/// gestures show the counter starting at repeatCount; other gestures use a hidden count
			/// of 1. wantedCount records the starting count.
			/// </summary>
			protected void BaseInit(BaseGesture gesture, GestureParameters parameters) {
				autoFinishWhenStuck = parameters.autoFinishWhenStuck;
				rectTransform = GetComponent<RectTransform>();
				owner = gesture;
				enabled = true;
				moveThisTransform = owner.cursorImage.transform;
				Progress = 0;
				gameTolerance = parameters.gestureTolerance;
				if (gameTolerance == 0) {
					gameTolerance = 0.8f;
				}
				if (parameters.IsLoop) {
					owner.countText.enabled = true;
					owner.CountToGo = parameters.repeatCount;
				} else {
					owner.countText.enabled = false;
					owner.CountToGo = 1;
				}
				owner.wantedCount = owner.CountToGo;
				increaseCurve = parameters.increaseCurve;
			}

			/// <summary>
			/// After 2 seconds without a drag, this pushes progress with ForceProgress(0.5) every
			/// frame until it is full.
			/// </summary>
			IEnumerator SafetyCloseTimer()
			{
				yield return new WaitForSeconds(2f);
				while (Progress < 1)
				{
					ForceProgress(0.5f);
					yield return null;
				}
				safetyClose = null;
			}

			protected abstract void ForceProgress(float delta);

			/// <summary>
			/// Shares storage with owner.TotalProgress, so writes are clamped and raise the
			/// progress event.
			/// </summary>
			protected float Progress
			{
				get
				{
					return owner.TotalProgress;
				}
				set
				{
					owner.TotalProgress = value;
				}
			}



			protected Vector3 HandlePosition
			{
				get
				{
					return moveThisTransform.position;
				}
				set
				{
					moveThisTransform.position = value;
				}
			}

			/// <summary>
			/// Called when a drag event happen. Depending on what type of gesture has been defined.
			/// - If only one touch or mouse click is needed, this does nothing
			/// - If a one way drag is needed (aka slide, fit, or first move to start a dont swipe gesture), beyond the tolerance cursor, owner.complete is set to true.
			/// - If this is a dont swipe gesture, then this depends of the kind of swipe motion.
			///     - Oscillating motions change the owner.complete state
			///		- Circular motions depend on the amount of arc covered.
			/// </summary>
			protected abstract void OnDrag();

			/// <summary>
			/// Compute the ant Position
			/// </summary>
			/// <param name="f">% of the path done</param>
			/// <returns></returns>
			public abstract Vector3 GetAntPos(float f);

			Transform moveThisTransform;

			protected virtual bool IsFingerInPositionToDrag()
			{
				// For example, with a squared tolerance of 0.0625, a finger 0.2 away gives 0.04
				// and passes.
				return Vector2.SqrMagnitude((Vector2)HandlePosition - fingerPosition) < owner.toleranceDistance2;
            }

			bool cursorDragged;
			public virtual bool CursorDraged
			{
				get
				{
					return cursorDragged;
				}
				protected set
				{
					// The block stays on while dragging or while the pointer is over the cursor.
					// With autoFinishWhenStuck, starting a drag cancels the safety timer and
					// ending one starts it.
					cursorDragged = value;
					PointerManager pointerManager = Singleton<PointerManager>.Instance;
					pointerManager.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, value || pointerOnCursor);
					if (autoFinishWhenStuck)
					{
						if (value)
						{
							if (safetyClose != null)
							{
								StopCoroutine(safetyClose);
								safetyClose = null;
							}
						}
						else
						{
							if (safetyClose == null)
							{
								safetyClose = StartCoroutine(SafetyCloseTimer());
							}
						}
					}
				}
			}

			bool pointerOnCursor;
			public bool transitionState;

			private bool autoFinishWhenStuck;

			public void OnBeginDrag(PointerEventData eventData) {
				transitionState = false;
				CursorDraged = true;
			}

			public void OnDrag(PointerEventData eventData) {
				// Drags are ignored after a completing transition and once progress is full.
				if(transitionState) return;
				if (Progress >= 1) return;
				ComputeFingerPosition(eventData);
				if (IsFingerInPositionToDrag()) {
					OnDrag();
				}
			}

			public void OnEndDrag(PointerEventData eventData) {
				CursorDraged = false;
				transitionState = false;
				PointerManager pointerManager = Singleton<PointerManager>.Instance;
				// Overrides the block set by the CursorDraged setter, so after a drag ends the
				// block remains only if the pointer is still over the cursor.
				pointerManager.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, pointerOnCursor);
			}

			public void OnPointerExit(PointerEventData eventData) {
				pointerOnCursor = false;
				PointerManager pointerManager = Singleton<PointerManager>.Instance;
				pointerManager.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, CursorDraged);
			}

			public void OnPointerEnter(PointerEventData eventData) {
				PointerManager pointerManager = Singleton<PointerManager>.Instance;
				pointerManager.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, true);
				pointerOnCursor = true;
			}


			protected BaseGesture owner;

			/// <summary>
			/// Progress must reach gameTolerance, and then the press must be released unless
			/// progress is already 1. With tolerance 0.8, progress 0.85 with the button held
			/// returns false until release.
			/// </summary>
			public bool IsComplete(float f) {
				if (f >= gameTolerance) {
					if (!Input.GetMouseButton(0) || f >= 1) {
						return true;
					}
				}
				return false;
			}

			public virtual float AnimProgress
			{
				get
				{
					return owner.TotalProgress;
				}
			}
		}
	}
}
