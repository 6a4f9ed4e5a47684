/*
 * Starts the game a service gives (a minigame, or a simple gesture game) with the customer served.
 */
using UnityEngine;

namespace ALSATO
{
    public class StartGameWithClient
    {
        // The game to start; a ResultGame converts to it.
        public class Game
        {
            public ResultGame gamePrefab;

            public bool IsMiniGame() => gamePrefab is MiniGame;

            public static implicit operator Game(ResultGame game) => game ? new Game { gamePrefab = game } : null;
        }

        public Customer customer;
        public Game gameToStart;

        public void Execute()
        {
            switch (gameToStart?.gamePrefab)
            {
                case MiniGame miniGame:
                    miniGame.Run(customer, false);
                    break;
                case SimpleGame simpleGame:
                    simpleGame.Play(new CustomerSimpleGameDataProvider(customer));
                    break;
                default:
                    Debug.LogWarning("StartGameWithClient: no game to start");
                    break;
            }
        }
    }
}
