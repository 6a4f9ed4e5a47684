/*
 * Base of the visual effects played on the UI.
 */
using ELRENOR;

namespace ALSATO
{
    public class VFXUI : ELRENORMono
    {
    }
}
