/*
 * Bundles a mini-game with the preset it is launched with.
 */
namespace ALSATO
{
    public struct MiniGameLaunchParams
    {
        public MiniGame minigame;
        public MiniGames.MiniGamePreset preset;
    }
}
