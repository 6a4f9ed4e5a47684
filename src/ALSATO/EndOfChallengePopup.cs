/*
 * Result screen for challenges that, after the base setup, awards one diamond per star gained
 * beyond the previous best. Equal or lower results award nothing.
 */
using ELRENOR;

namespace ALSATO
{
    public class EndOfChallengePopup : ResultScreenPopup
    {
        public override void Initialize()
        {
            base.Initialize();

            GiveDiamondToPlayerPerStar(ScoreSystem.Instance.GetStarsReached() - bestPreviousStars);
        }

        protected void GiveDiamondToPlayerPerStar(int nbStars)
        {
            if(nbStars < 1)
            {
                return;
            }

            Currency.Earn(Currency.eCurrency.diamond, nbStars);
        }
    }
}
