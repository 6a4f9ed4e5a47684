/*
 * A card shown during a cinematic (typewriter place and date, clue, choices, ...): InitWithParameters gives it its
 * parameters and the length of its clip. When its Animator has a "Close" trigger, Close plays the closing state, whose
 * TypewriterClosedState calls OnClosing on entry and OnClosed on exit; otherwise it closes at once.
 */
using ELRENOR;

public class CinePopupWindow : PopupBaseWindow
{
    public virtual void InitWithParameters(CinePopupParameters parameters, double clipLength = -1)
    {
    }

    public override void Close()
    {
        if (!Animate("Close"))
        {
            base.Close();
        }
    }
}
