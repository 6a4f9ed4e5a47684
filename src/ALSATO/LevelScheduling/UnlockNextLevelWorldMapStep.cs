using System.Collections;
using UnityEngine;
using static ALSATO.ScoreSystem;

namespace ALSATO.LevelScheduling
{
    public class UnlockNextLevelWorldMapStep : WorldMapStep
    {
        public override IEnumerator Run(WorldMapScheduler scheduler)
        {
            WorldMapDayButton_UI[] levelList = GameObject.FindObjectsOfType<WorldMapDayButton_UI>();

            yield return null;

            // The unlock popup unlocks its level once closed
            while (GameObject.FindObjectOfType<UnlockPopup>())
            {
                yield return null;
            }

            foreach (WorldMapDayButton_UI button in levelList)
            {
                if (!ScoreSystem.HasLevelResult(button.level)
                    // Next level must be unlocked if the previous one is complete
                    && button.mustBeCompleted
                    && ScoreSystem.HasLevelResult(button.mustBeCompleted.level)
                    && ScoreSystem.GetLevelResult(button.mustBeCompleted.level).finished
                    // But ignore already unlocked levels
                    && !button.unlockedButtonGroup.activeSelf )
                {
                    button.UnlockLevel();

                    yield break;
                }
            }
        }
    }
}
