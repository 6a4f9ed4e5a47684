/*
 * Declares a popup type that adds nothing beyond WorldMapLevelPopup's own behavior.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class WorldMapChallengePopup : WorldMapLevelPopup
    {
        
    }
}
