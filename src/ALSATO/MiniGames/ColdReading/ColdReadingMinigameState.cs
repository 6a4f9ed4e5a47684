/*
 * Abstract base that binds cold-reading animator states to their window.
 */
namespace ALSATO.MiniGames.ColdReading
{
    public abstract class ColdReadingMinigameState : BaseMinigameState<ColdReadingMinigameWindow> { }
}
