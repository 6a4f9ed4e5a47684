/*
 * A service the hero gives at a station, with the hero's work animation, and maybe a game (minigame or gesture
 * game) played with the customer.
 */
using UnityEngine;

namespace ALSATO
{
    public class HeroService : Service
    {
        [SerializeField] Sprite balloonSprite;
        public ResultGame resultGame;
        public TimedAnimation heroTimedAnimation;

        public bool HasGame() => resultGame;

        public override Sprite GetBalloonSprite() => balloonSprite;

        // A heart for the quick service, a heart for the work, and what the game gives.
        public override int GetMaxMoodGain() => 2 + (resultGame ? resultGame.GetMaxMoodGain() : 0);

        public override bool CanBeProvidedInLevel(CustomerLevel level) => true;
    }
}
