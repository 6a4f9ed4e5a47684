/*
 * The developer cheat menu; Show says whether it is displayed.
 */
using ELRENOR;

namespace ALSATO
{
    public class CheatManager : AutoSingleton<CheatManager>
    {
        public bool Show;
    }
}
