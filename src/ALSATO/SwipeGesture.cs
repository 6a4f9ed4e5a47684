/*
 * Builds straight-line swipe and touch gestures. CreateGestureAction disables every swipe action
 * already on the cursor image, then reuses or adds the component matching parameters.gestureType,
 * initializes it and enables only that one. All variants share SwipeGestureAction, which orients
 * the arrow and turns the finger position into a fraction of the start-to-end segment. Single
 * swipe only raises Progress. Loop swipe moves the handle back and forth and lowers CountToGo on
 * each reversal. Gauge swipe fills only after both directions were dragged and decays every frame.
 * Gauge touch ignores drags and fills on clicks.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ALSATO {
	[System.Serializable]
	public class SwipeGesture : BaseGesture 
	{
		[SerializeField]
		private Transform start;
		[SerializeField]
		private Transform end;
		[SerializeField]
		private Image arrow;
		[SerializeField]
		private Image circleImage;
		
		[SerializeField][Space]
		private Sprite singleSwipeArrow;
		[SerializeField]
		private Sprite loopSwipeArrow;
		
		/// <summary>
		/// Starting Progress for the gauge swipe and gauge touch variants.
		/// </summary>
		[SerializeField] private float initialSwipeGaugeProgress = .25f;
		[SerializeField] private float initialTouchGaugeProgress = 0f;

		protected override void CreateGestureAction( GestureParameters parameters )
		{
			var go = cursorImage.gameObject;
			var singleSwipeGestureAction = go.GetComponent<SingleSwipeGestureAction>();
			var loopSwipeGestureAction = go.GetComponent<LoopSwipeGestureAction>();
			var gaugeSwipeGestureAction = go.GetComponent<GaugeSwipeGestureAction>();
			var gaugeTouchGestureAction = go.GetComponent<GaugeTouchGestureAction>();
			
			// Turns off every possible action first, so exactly one stays enabled after the
			// switch.
			if ( loopSwipeGestureAction )
				loopSwipeGestureAction.enabled = false;
			
			if ( gaugeSwipeGestureAction )
				gaugeSwipeGestureAction.enabled = false;
			
			if ( singleSwipeGestureAction )
				singleSwipeGestureAction.enabled = false;

			if( gaugeTouchGestureAction)
				gaugeTouchGestureAction.enabled = false;

			switch ( parameters.gestureType )
			{
				case GestureType.SingleSwipe:
					singleSwipeGestureAction = singleSwipeGestureAction ? singleSwipeGestureAction : go.AddComponent<SingleSwipeGestureAction>();
					singleSwipeGestureAction.InitSwipe(this, parameters);
					gestureAction = singleSwipeGestureAction;
					break;
				case GestureType.LoopSwipe:
					loopSwipeGestureAction = loopSwipeGestureAction ? loopSwipeGestureAction : go.AddComponent<LoopSwipeGestureAction>();
					loopSwipeGestureAction.InitSwipe(this, parameters);
					gestureAction = loopSwipeGestureAction;
					break;
				case GestureType.GaugeSwipe:
					gaugeSwipeGestureAction = gaugeSwipeGestureAction ? gaugeSwipeGestureAction : go.AddComponent<GaugeSwipeGestureAction>();
					gaugeSwipeGestureAction.InitSwipe(this, parameters);
					gestureAction = gaugeSwipeGestureAction;
					break;
				
				case GestureType.GaugeTouch:
					gaugeTouchGestureAction = gaugeTouchGestureAction ? gaugeTouchGestureAction : go.AddComponent<GaugeTouchGestureAction>();
					gaugeTouchGestureAction.InitSwipe(this, parameters);
					gestureAction = gaugeTouchGestureAction;
					break;
				
				default:
					// Any gesture type without a swipe variant is rejected here.
					throw new ArgumentOutOfRangeException();
			}

			gestureAction.enabled = true;
		}

		private abstract class SwipeGestureAction : GestureAction
		{
			protected Vector2 startPosition;
			private   Vector2 endPosition;
			protected Vector2 startToEnd;
			private float startToEndSquareMagniture;
			protected float z;
			
			public virtual void InitSwipe(SwipeGesture swipeGesture, GestureParameters parameters) {
				BaseInit(swipeGesture,parameters );
				
				// The arrow is hidden for touch gestures.
				swipeGesture.arrow.gameObject.SetActive(!parameters.IsTouch);
				
				z = swipeGesture.transform.position.z;
				var swipeDirection = parameters.swipeDirection;
				
				// The arrow turns 90° per enum step, and enum values above zero flip it
				// vertically; a value of 2 gives 180° with a y scale of -1.
				float angle = 90* (int)swipeDirection;
				int   xSign = ( ( int )swipeDirection <= 0 ) ? 1 : -1;
				
				swipeGesture.arrow.transform.localScale = new Vector3( 1, xSign, 1 );
				swipeGesture.arrow.transform.localEulerAngles = new Vector3( 0, 0, angle );
				
				startPosition= swipeGesture.start.position;
				fingerPosition = startPosition;
				HandlePosition = new Vector3( startPosition.x, startPosition.y, z );
				
				endPosition = swipeGesture.end.position;
				startToEnd = endPosition - startPosition;
				// Cached for GetFingerProgress.
				startToEndSquareMagniture = startToEnd.sqrMagnitude;
			}

			protected float GetFingerProgress()
			{
				// Dot product over squared length gives t, where the finger's projection equals
				// start + t·startToEnd. With startToEnd (200,0) and the finger 50 units along it,
				// t is 10000/40000 = 0.25; t can fall below 0 or exceed 1.
				var newProgress = Vector2.Dot( fingerPosition - startPosition, startToEnd );
				newProgress /=  startToEndSquareMagniture;
				return newProgress;
			}
		}

		private class SingleSwipeGestureAction : SwipeGestureAction
		{
			private Image arrowFill;
			public override void InitSwipe(SwipeGesture owner, GestureParameters parameters) {
				base.InitSwipe(owner, parameters);
				owner.arrow.sprite = owner.singleSwipeArrow;
				arrowFill = owner.arrowFill;
			}

			protected override void ForceProgress(float delta)
			{				
				// The forced delta is a rate per second.
				Progress += delta*Time.deltaTime;
				if ( arrowFill ) {
					arrowFill.fillAmount =Progress;
				}
				HandlePosition = ( startPosition + startToEnd * Progress ).ToXY( z );
			}
			
			protected override void OnDrag()
			{
				var newProgress = GetFingerProgress();
				// Progress only ever increases; dragging back does not undo it.
				if ( newProgress > Progress ) {
					Progress = newProgress;
					if ( arrowFill ) {
						
						arrowFill.fillAmount = Progress;
					}
				}
				// The handle is placed from the owner's TotalProgress, not this action's Progress.
				var offset = startToEnd*owner.TotalProgress;
				HandlePosition = new Vector3( startPosition.x + offset.x, startPosition.y + offset.y, z );
			}

			public override Vector3 GetAntPos( float f ) {
				return new Vector3( startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z );
			}
		}
		
		private class LoopSwipeGestureAction : SwipeGestureAction 
			{
			private bool     forward;
			protected float localProgress;
			private Animator animator;
			private Image arrowFill;
			
			
			public override void InitSwipe(SwipeGesture owner, GestureParameters parameters) {
				base.InitSwipe(owner, parameters);
				localProgress = 0;
				forward       = true;
				owner.arrow.sprite = owner.loopSwipeArrow;
				arrowFill = owner.arrowFill;

				// this is to display animation
				if ( owner.gameplayAnimator ) {
					animator = owner.gameplayAnimator;
					var direction = parameters.swipeDirection;
					animator.SetFloat("direction", direction == SwipeDirection.Right ? 0 : 1 );
				}
			}

			/// <summary>
			/// Forced progress follows the current leg's direction.
			/// </summary>
			protected override void ForceProgress(float delta)
			{
				Move( localProgress + delta*(forward ?  Time.deltaTime : -Time.deltaTime) );
			}
			
			
			protected override void OnDrag()
			{
				Move(GetFingerProgress());

			}

			/// <summary>
			/// One leg ends when the handle reaches its end. It also ends if the finger turns back
			/// once the handle is within tolerance of the end; forward with gameTolerance 0.8, a
			/// reversal at 0.85 counts but one at 0.7 does not.
			/// </summary>
			private void Move(float fingerProgress)
			{
				var oldLocalProgress = localProgress;
				bool hasFinished     = false;

				// cursor is going foward
				#region CURSOR_GOING_FOWARD
				if ( forward ) {
					if ( fingerProgress >= localProgress ) {
						localProgress =  Mathf.Min(fingerProgress,1 );
						if ( localProgress >= 1 ) {
							hasFinished = true;
						}
					}
					else if (localProgress >= gameTolerance)
					{
						hasFinished = true;
					}
				}
				else {
					// cursor is going backward
					if ( fingerProgress < localProgress ) {
						localProgress = Mathf.Max(0,fingerProgress);
						if ( localProgress <= 0 )
							hasFinished = true;
					}
					else if (localProgress <= 1-gameTolerance)
					{
						hasFinished = true;
					}
				}
				#endregion
				
				// if cursor has finished , then toggle cursor direction
				if ( hasFinished ) {
					
					// Uses up one count, reverses the leg and mirrors the animator and fill so
					// they point the new way.
					--owner.CountToGo;
						
					forward = !forward;
					if ( animator )
						animator.SetFloat( "direction", forward ? 0 : 1 );
					
					if ( arrowFill )
						arrowFill.transform.localScale = new Vector3( -arrowFill.transform.localScale.x, 1,1);
				}

				// Distance travelled in either direction counts; covering the full segment
				// wantedCount times adds 1 to Progress.
				var newDistance = Mathf.Abs( oldLocalProgress - localProgress );
				if ( newDistance > 0 ) {
					Progress += newDistance / owner.wantedCount;
				}
				
				var offset = startToEnd * localProgress;
				HandlePosition = new Vector3( startPosition.x + offset.x, startPosition.y + offset.y, z );
				
				UpdateFill();
			}

			private void UpdateFill()
			{
				if ( owner.CountToGo == 1 )
				{
					if ( arrowFill ) {
						// On a backward leg the fill uses 1 - localProgress, so it still grows as
						// the handle travels.
						arrowFill.fillAmount = forward?  localProgress : ( 1-localProgress ) ;
					}
				}
			}

			public override float AnimProgress {
				get {
					if ( owner.animationProgressType != GestureParameters.AnimationProgressType.Local )
						return base.AnimProgress;
					return localProgress;
				}
			}
			
			public override Vector3 GetAntPos( float f )
			{
				// Backward legs trace the segment from the end toward the start.
				if ( !forward ) f = 1 - f;
				
				return new Vector3( startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z );
			}
		}


		private class GaugeSwipeGestureAction : LoopSwipeGestureAction
		{
			float decreaseSpeed;
			bool hadForwardProgress;
			bool hadBackwardProgress;

			public override void InitSwipe( SwipeGesture owner, GestureParameters parameters )
			{
				base.InitSwipe( owner, parameters );
				// A gauge swipe is treated as a single count.
				owner.wantedCount = 1;
				owner.CountToGo = 1;
				decreaseSpeed = parameters.decreaseSpeed;
				
				hadForwardProgress  = false;
				hadBackwardProgress = false;
				Progress            = owner.initialSwipeGaugeProgress;
			}

			protected override void OnDrag()
			{
				var fingerProgress = Mathf.Clamp01(GetFingerProgress());

				float delta = fingerProgress - localProgress;
				if ( delta > 0 )
					hadForwardProgress = true;
					
				if ( delta < 0 )
					hadBackwardProgress = true;

				delta = Mathf.Abs(delta);
				
				localProgress = fingerProgress;
				
				var offset = startPosition + startToEnd * localProgress;
				HandlePosition = offset.ToXY(z);
				
				// The handle follows at once, but the gauge only fills after the finger has moved
				// both forward and backward at least once.
				if ( !hadBackwardProgress || !hadForwardProgress ) return;
				
				
				// The step distance goes through the curve when one exists, otherwise it is added
				// unchanged.
				Progress += ( increaseCurve?.Evaluate(delta) ?? delta  );
			}
			

			public override Vector3 GetAntPos( float f )
			{
				// Reverses f every half second; at time 1.2, (int)2.4 is 2, which is even, so the
				// path runs end to start.
				if ( (int)(Time.time * 2) % 2 == 0 ) f = 1 - f;
				return new Vector3( startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z );
			}

			private void Update()
			{
				// Decays the gauge every frame, independently of drags.
				UpdateGauge( decreaseSpeed );
			}
		}
		
		private class GaugeTouchGestureAction : SwipeGestureAction, IPointerClickHandler
		{
			float decreaseSpeed;

			protected override void ForceProgress(float delta)
			{				
				Progress += delta*Time.deltaTime;
			}
			protected override void OnDrag(){}

			/// <summary>
			/// Always reports not dragged and discards writes.
			/// </summary>
			public override bool CursorDraged { get => false; protected set { } }

			public override void InitSwipe( SwipeGesture swipe, GestureParameters parameters )
			{
				base.InitSwipe( swipe, parameters );
				decreaseSpeed = parameters.decreaseSpeed;

				HandlePosition = owner.transform.position;
				Progress       = swipe.initialTouchGaugeProgress;

				if( swipe.circleImage )
					swipe.circleImage.transform.localScale = Vector3.one * parameters.circleSize;
				
			}
			public override Vector3 GetAntPos( float f ) {
				// Returns one fixed, distant point whatever f is.
				return new Vector3(100000, 100000, 100000);
			}
			
			public void OnPointerClick( PointerEventData eventData )
			{
				// Each click adds the curve's value at the current Progress, or 0.5 when no curve
				// is set.
				Progress += (increaseCurve?.Evaluate(Progress) ?? 0.5f);
			}
			
			private void Update()
			{
				UpdateGauge( decreaseSpeed );
			}
		}

	}
}
