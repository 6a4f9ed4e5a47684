/*
 * The prefabs the game instantiates during a level.
 */
using ELRENOR;

namespace ALSATO
{
    public class InGamePrefabs : ScriptableObjectSingleton<InGamePrefabs>
    {
        public WorkGauge_UI workGauge;
    }
}
