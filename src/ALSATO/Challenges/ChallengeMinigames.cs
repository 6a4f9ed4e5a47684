/*
 * Runs mini games one after another for as long as the challenge is running. Each round starts a
 * game, waits for miniGameClosed, then waits betweenGamesDelay in level time. Initialize shows the
 * challenge background and clears the pointable list before play.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO.Challenges
{
    public class ChallengeMinigames : ChallengeBase
    {
        [SerializeField] private MiniGame[] gamesToLaunch;

        [NotNull, SerializeField]
        private SpriteRenderer challengeBackground;
        [SerializeField] private int betweenGamesDelay = 125;

        protected override void Initialize()
        {
            base.Initialize();
            
            challengeBackground.enabled = true;
            
            PointerManager.ClearPointableList();
        }

        protected override IEnumerator Play(Level level)
        {
            var miniGameClosedEvent = GameEventSystem.Events.miniGameClosed;
            var waitFor = new WaitForDurationInLevel(betweenGamesDelay);
            using (var waitForEndOfGame = new WaitForEvent<MiniGameEvent, MiniGame>(miniGameClosedEvent, this))
            {
                int currentGameIndex = Random.Range(0, gamesToLaunch.Length);
                
                while (isRunning)
                {
                    // Launch a random game
                    currentGameIndex += Random.Range(1, gamesToLaunch.Length);
                    // The index grows by 1 to Length-1 at each step before Modulo maps it onto the
                    // array. As long as there are at least two games, this step never lands on the
                    // game just played.
                    gamesToLaunch.Modulo(currentGameIndex).Run(null, true);

                    // The event is reset so that the closing of the previous game does not end
                    // this wait at once.
                    waitForEndOfGame.ResetEvent();
                    yield return waitForEndOfGame;

                    waitFor.Set(betweenGamesDelay);
                    yield return waitFor;
                }
            }
            SendFinishedEvent();
        }
    }
}
