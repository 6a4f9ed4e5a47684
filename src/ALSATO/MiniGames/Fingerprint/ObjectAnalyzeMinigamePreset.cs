/*
 * Holds the setup names for object analysis; GetASetup returns one of them through
 * GetElementAtRandomIndex.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Fingerprint
{
    using ELRENOR.Core;

    public class ObjectAnalyzeMinigamePreset : MiniGamePreset
    {
        public string[] setups;

        public string GetASetup()
        {
            return setups.GetElementAtRandomIndex();
        }
    }
}
