/*
 * Abstract base that binds chromatography animator states to their window.
 */
namespace ALSATO.MiniGames.Chromatography
{
    public abstract class ChromatographyMinigameState : BaseMinigameState<ChromatographyMinigameWindow> { }
}
