/*
 * A Service whose balloon sprite is a serialized field that can be replaced at run time, that can
 * be provided in every level, and whose maximum mood gain comes from GameParameters unless it is
 * automatic.
 */
namespace ALSATO
{
    using UnityEngine;

    public class SelfTreatment : Service
    {
        [SerializeField]
        Sprite balloonSprite;

        public override Sprite GetBalloonSprite()
        {
            return balloonSprite;
        }

        public override int GetMaxMoodGain()
        {
            // An automatic self treatment gives no mood gain; a manual one uses
            // maxMoodGainForSelfTreatment.
            if (!IsAutomatic)
                return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance
                    .maxMoodGainForSelfTreatment;
            else
            {
                return 0;
            }
        }

        public override bool CanBeProvidedInLevel(CustomerLevel level)
        {
            return true;
        }

        public void SetBalloonSprite(Sprite sprite)
        {
            balloonSprite = sprite;
        }
    }

}
