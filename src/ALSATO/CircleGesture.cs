/*
 * Builds a circular drag gesture. CreateGestureAction reuses or adds a nested action component on
 * the cursor image and initializes it from this gesture's serialized tolerances and the supplied
 * parameters. The action keeps the handle on a circle around the gesture's transform and starts it
 * at parameters.startAngle; the radius is the handle's distance from that centre at
 * initialization. A drag counts only if the finger is inside a radial band, moves in the
 * configured direction and moves less than the maximum angle from the cursor. Counted drags feed
 * either a decaying gauge or a lap counter that lowers the owner's CountToGo. FixedUpdate eases
 * the handle toward the accepted cursor angle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO {
	
	[System.Serializable]
	public class CircleGesture : BaseGesture {
		[SerializeField]
		private Image circleImage;
		/// <summary>
		/// Multipliers of the measured radius that bound accepted finger distances; with a radius
		/// of 100 the finger must stay between 80 and 140.
		/// </summary>
		[SerializeField]
		private float toleranceMinRadius  = .8f;
		[SerializeField]
		private float toleranceMaxRadius  = 1.4f;
		/// <summary>
		/// A drag step whose angle from the cursor is this large or larger is ignored, so a finger
		/// jumping across the circle adds nothing.
		/// </summary>
		[SerializeField]
		private float maxAngleProgressInDegree = 30f;

		/// <summary>
		/// Fraction used by Slerp in each FixedUpdate to move the handle toward the cursor angle.
		/// </summary>
		[SerializeField] private float cursorSpeed = .01f;
		[SerializeField] private float initialGaugeProgressForSwipe = 0.25f;
		
		/// <summary>
		/// Reuses an existing action component, so creating the gesture again does not stack
		/// duplicates on the cursor.
		/// </summary>
		protected override void CreateGestureAction( GestureParameters parameters )
		{
			var action = cursorImage.gameObject.GetComponent<CircleGestureAction>();
			action = action ? action : cursorImage.gameObject.AddComponent<CircleGestureAction>();
			action.InitCircle( this, parameters );
			gestureAction = action;
		}

		private class CircleGestureAction : GestureAction
		{
			private Vector2        centerPosition;
			private float          radius;
			private float          z;
			private float          startAngle;
			protected CircleDirection direction;
			private float          cursorSpeed;
			private float          decreaseSpeed;
			private float          minRadius;
			private float          maxRadius;

			private Image               circleFill;
			private Transform           circleTransform;

			protected  float               fingerAngle;
			protected  float               cursorAngle;
			/// <summary>
			/// Fraction of a turn gathered in swipe mode; it wraps at gameTolerance and also drives
			/// the fill amount and the angle in ForceProgress.
			/// </summary>
			private float               localProgress;

			/// <summary>
			/// Bound once in InitCircle to the gauge, curved-gauge or swipe routine.
			/// </summary>
			private Action<float> AddProgress;

			protected override void ForceProgress(float delta)
			{
				AddProgress(delta * Time.deltaTime);
				
				// Clockwise turns use a negative angle; with localProgress 0.25 the handle sits a
				// quarter turn clockwise of the start, at startAngle minus π/2.
				var angle = startAngle + (direction == CircleDirection.ClockWise ? -2 : 2 ) * Mathf.PI * localProgress;
				HandlePosition = centerPosition + radius*new Vector2( Mathf.Cos(angle), Mathf.Sin(angle) );
				
				UpdateFill();
			}
			

			protected override bool IsFingerInPositionToDrag()
			{
				// Finger distance from the centre, tested against the band computed in InitCircle.
				var distance = ( fingerPosition - centerPosition ).magnitude;
				if ( distance > maxRadius ) return false;
				if ( distance < minRadius ) return false;
				return base.IsFingerInPositionToDrag();
			}

			private float maxAngleProgressInRadian;
			public void InitCircle(CircleGesture circleGesture , GestureParameters parameters ) {
				BaseInit( circleGesture, parameters);

				maxAngleProgressInRadian = Mathf.Deg2Rad * circleGesture.maxAngleProgressInDegree;
				
				var position   = circleGesture.transform.position;
				centerPosition = position;
				z              = position.z;

				var handlePositionV2 = (Vector2)HandlePosition;
				// Radius is measured from the handle position in effect before it is moved onto
				// the start angle below.
				radius         = ( centerPosition - handlePositionV2 ).magnitude;

				minRadius = radius * circleGesture.toleranceMinRadius;
				maxRadius = radius * circleGesture.toleranceMaxRadius;

				startAngle = parameters.startAngle * Mathf.Deg2Rad;
				// Wraps the start into the range Atan2 returns, so deltas against fingerAngle stay
				// small; 270° becomes 4.712 rad and then -1.571.
				if ( startAngle > Mathf.PI ) startAngle -= PI2;
				
				cursorAngle= startAngle;
				position += new Vector3( radius * Mathf.Cos( startAngle ), radius * Mathf.Sin( startAngle ), 0 );
				HandlePosition = position;

				direction          = parameters.circleDirection;
				// A zero decrease speed makes FixedUpdate skip the gauge decay outside gauge mode.
				decreaseSpeed      = parameters.IsGauge ? parameters.decreaseSpeed : 0;
				cursorSpeed        = circleGesture.cursorSpeed;

				if ( parameters.IsGauge ) {
					if ( increaseCurve == null )
						AddProgress = AddProgressForGauge;
					else
						AddProgress = AddProgressForGaugeWithCurve;
					
					Progress = circleGesture.initialGaugeProgressForSwipe;
				} else {
					AddProgress = AddProgressForSwipe;
				}
				
				circleFill      = circleGesture.arrowFill;
				circleTransform = circleGesture.circleImage.transform;
				// Mirrors the fill and circle images so that their artwork matches anticlockwise
				// travel.
				if (  parameters.circleDirection == CircleDirection.AntiClockWise )
				{
					var trans = circleFill.transform;
					trans.localScale = new Vector3( trans.localScale.x * -1, trans.localScale.y, trans.localScale.z );
					circleTransform.localScale = new Vector3( circleTransform.localScale.x * -1, circleTransform.localScale.y, circleTransform.localScale.z );
				}
			}

			private void FixedUpdate()
			{
				var targetPositionFromCenter = new Vector3( radius * Mathf.Cos( cursorAngle ), radius * Mathf.Sin( cursorAngle ), 0 );
				// Slerp works relative to the owner's position and blends both direction and
				// length, so the handle glides along the arc toward cursorAngle.
				targetPositionFromCenter = Vector3.Slerp( HandlePosition - owner.transform.position, targetPositionFromCenter, cursorSpeed );
				HandlePosition = owner.transform.position + targetPositionFromCenter;
				
				if(decreaseSpeed>0)
					UpdateGauge( decreaseSpeed );
			}

			protected  float ComputeFingerPositionAndAngle()
			{
				// Projects the finger onto the circle, which overwrites fingerPosition as a side
				// effect. Its angle minus the cursor angle is then wrapped into [-π, π]; finger
				// 170° with cursor -170° gives 340°, which wraps to -20°.
				fingerPosition -= centerPosition;
				fingerPosition.Normalize();
				fingerAngle     =  Mathf.Atan2( fingerPosition.y, fingerPosition.x );
				fingerPosition = fingerPosition * radius + centerPosition;

				var deltaAngle = fingerAngle - cursorAngle;
				while ( deltaAngle > Mathf.PI ) deltaAngle -= PI2;
				while ( deltaAngle < -Mathf.PI ) deltaAngle += PI2;
				
				return deltaAngle;
			}

			protected float PI2 = 2*Mathf.PI;
			
			/// <summary>
			/// The curve is evaluated on the step size itself, not on the current progress.
			/// </summary>
			void AddProgressForGaugeWithCurve( float delta ) {
				delta = increaseCurve.Evaluate( delta );
				Progress += delta;
			}

			void AddProgressForGauge( float delta )
			{
				Progress += delta;
			}

			/// <summary>
			/// Example with gameTolerance 0.9: localProgress 0.85 + 0.1 = 0.95, wrapped to 0.05,
			/// and one count is used up. Progress rises by delta over wantedCount, so wantedCount
			/// full turns add 1.
			/// </summary>
			void AddProgressForSwipe( float delta )
			{
				localProgress += delta;
				if ( localProgress > gameTolerance ) {
					localProgress -= gameTolerance;
					--owner.CountToGo;
				}
				Progress += delta / owner.wantedCount;
			}
			
			public override float AnimProgress {
				get {
					if ( owner.animationProgressType != GestureParameters.AnimationProgressType.Local )
						return base.AnimProgress;
					return localProgress;
				}
			}
			
			protected override void OnDrag()
			{
				// A negative delta means clockwise motion. Its absolute value divided by 2π is a
				// fraction of a turn; 15° adds about 0.042.
				var deltaAngle = ComputeFingerPositionAndAngle();

				var withinMaxAngle = Mathf.Abs( deltaAngle )<maxAngleProgressInRadian;
				var inProgressSide = direction == CircleDirection.ClockWise ?  deltaAngle < 0 : deltaAngle > 0;
				if ( withinMaxAngle & inProgressSide ) {
					AddProgress( Mathf.Abs( deltaAngle )/PI2);
					// The cursor follows the finger only when the step is accepted; after a
					// rejected step the next delta is still measured from the old cursor.
					cursorAngle = fingerAngle;
				}
				
				UpdateFill();
			}

			private void UpdateFill()
			{
				// The fill shows local progress only while one count remains.
				if ( owner.CountToGo == 1 )
				{
					if ( circleFill ) {
						circleFill.fillAmount = localProgress;
					}
				}
			}

			public override Vector3 GetAntPos( float f )
			{
				// f is a fraction of a turn from the start angle; clockwise with f 0.25 and start
				// 0 gives -π/2, directly below the centre.
				var angle = (direction == CircleDirection.AntiClockWise ? ( f * PI2 ) : ( f * -PI2 )) + startAngle;
				return new Vector3( centerPosition.x + radius * Mathf.Cos( angle ), centerPosition.y + radius * Mathf.Sin( angle ), z );
			}
		}
	}
}
