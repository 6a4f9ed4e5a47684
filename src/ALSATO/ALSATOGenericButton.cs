/*
 * The game's buttons' press feedback (a GenericButton); minigames disable it on buttons that no longer react.
 */
namespace ALSATO
{
    public class ALSATOGenericButton : ELRENOR.GenericButton
    {
    }
}
