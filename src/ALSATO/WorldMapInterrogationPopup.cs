/*
 * Level popup variant that takes its title and picture from a table keyed by level number instead
 * of from the level's location.
 */
using ELRENOR;

namespace ALSATO
{
    public class WorldMapInterrogationPopup : WorldMapLevelPopup
    {
        [System.Serializable]
        private struct SpriteForLevelNumber
        {
            public int levelNumber;
            public UnityEngine.Sprite sprite;
            public string locationName;
        }

        [UnityEngine.SerializeField]
        private SpriteForLevelNumber[] spriteForLevelNumbers;

        protected override void InitInfos(Level p_level)
        {
            // The first entry whose level number matches supplies both the title key and the
            // sprite; with no match, both lookups return null.
            levelTitleText.text = Localization.Localize(GetLocationName(level: p_level));
            // The % in the level-name text is replaced by the number padded to two digits, so
            // level 7 shows as 07.
            levelNumberText.text = Localization.Localize("GUI_Global_LevelName").Replace("%", p_level.levelNumber.ToString("00"));
            locationImage.sprite = GetLocationImage(level: p_level);
        }

        private UnityEngine.Sprite GetLocationImage(Level level)
        {
            foreach (var spriteForLevelNumber in spriteForLevelNumbers)
            {
                if (spriteForLevelNumber.levelNumber == level.levelNumber)
                    return spriteForLevelNumber.sprite;
            }
            return null;
        }

        private string GetLocationName(Level level)
        {
            foreach (var spriteForLevelNumber in spriteForLevelNumbers)
            {
                if (spriteForLevelNumber.levelNumber == level.levelNumber)
                    return spriteForLevelNumber.locationName;
            }
            return null;
        }
    }
}
