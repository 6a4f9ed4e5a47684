/*
 * Shared settings of a character's face: expression blending, eye blinks and lip movement. Times are in
 * milliseconds; the indices are blend shapes of the head mesh.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class CharacterParameters : ScriptableObject
    {
        public int facialExpressionBlendDuration = 300;

        [Header("Eyes")]
        public int blinkLeftIndex = 13;
        public int blinkRightIndex = 14;
        public MinMaxRangeInt eyeBlinkDuration;
        public MinMaxRangeInt eyeBlinkFrequency;
        [Range(0f, 1f)]
        public float eyeClosingPercentage = 0.5f;

        [Header("Mouth")]
        public int mouthOpenIndex = 8;
        public float mouthMouvementSpeed = 1f;
        public AnimationCurve mouthOpenAnimationCurve;
    }
}
