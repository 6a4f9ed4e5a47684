/*
 * Preset giving the character data, its vertical offset, the downward step per bottom element and
 * its Y rotation.
 */
namespace ALSATO.MiniGames.ColdReading
{
    public class ColdReadingMinigamePreset : MiniGamePreset
    {
        public ColdReading_Character characterData;
        public float yOffset;
        public float yTranslation;
        public float yRotation;
    }
}
