/*
 * Serializable settings for one gesture: a GestureType flag value plus tuning fields, each tagged
 * with SelectedField so that it is tied to a group of gesture types. Four constant masks combine
 * GestureType flags into loop, circle, swipe and gauge groups. The Is* properties test the chosen
 * type against those masks. Int copies of the masks are what the attributes receive.
 */
using System;
using UnityEngine;

namespace ALSATO
{
    using ELRENOR;

    [Serializable]
    public class GestureParameters
    {
        public enum AnimationProgressType
        {
            Global, Local, Time
        }

        [FieldSelector]
        public GestureType gestureType = GestureType.SingleSwipe;

        /// <summary>
        /// Each mask ORs the flags that belong to one group, so a single GestureType can fall into
        /// two groups, for example GaugeCircle is in both Circle and Gauge.
        /// </summary>
        const GestureType Loop = GestureType.LoopSwipe | GestureType.LoopCircle;
        const GestureType Circle = GestureType.SingleCircle | GestureType.LoopCircle | GestureType.GaugeCircle;
        const GestureType Swipe = GestureType.SingleSwipe | GestureType.LoopSwipe | GestureType.GaugeSwipe;
        const GestureType Gauge = GestureType.GaugeSwipe | GestureType.GaugeCircle | GestureType.GaugeTouch;

        /// <summary>
        /// Int copies of the masks, passed as SelectedField arguments where an int constant is
        /// taken.
        /// </summary>
        const int LoopInt = (int) Loop;
        const int CircleInt = (int) Circle;
        const int SwipeInt = (int)Swipe;
        const int GaugeInt = (int) Gauge;
        
        /// <summary>
        /// A property is true when gestureType shares any bit with its mask; with GaugeTouch set,
        /// IsGauge and IsTouch are true while IsCircle and IsSwipe are false.
        /// </summary>
        public bool IsLoop => (gestureType & Loop) != 0;
        public bool IsCircle => (gestureType & Circle) != 0;
        public bool IsSwipe => (gestureType & Swipe) != 0;
        public bool IsGauge => (gestureType & Gauge) != 0;
        public bool IsTouch => (gestureType & GestureType.GaugeTouch) != 0;

        /// <summary>
        /// Repeat count for loop gestures, limited to 1 through 10 in the inspector.
        /// </summary>
        [SelectedField(LoopInt), Range(1, 10)]
        public int repeatCount = 1;

        [SelectedField(CircleInt)]
        public CircleDirection circleDirection;
        /// <summary>
        /// Starting angle in whole degrees, 0 through 359, for circle gestures.
        /// </summary>
        [SelectedField(CircleInt), Range(0, 359)]
        public int startAngle = 0;

        [SelectedField(SwipeInt)]
        public SwipeDirection swipeDirection;

        [SelectedField(GaugeInt)]
        public AnimationCurve increaseCurve;
        [SelectedField(GaugeInt)]
        public float decreaseSpeed = 0.5f;

        [SelectedField(-1)]
        public AnimationClip heroAnimation;

        [SelectedField(-1), Range(0.1f, 1)]
        public float gestureTolerance = 0.95f;

        [SelectedField(GaugeInt)]
        public float circleSize = 1.0f;

        [SelectedField(-1)]
        public AnimationProgressType animationProgress;

        [SelectedField(-1)]
        public bool autoFinishWhenStuck;

        [SelectedField(-1)]
        public int delay;
    }
    
}
