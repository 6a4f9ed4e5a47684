/*
 * Finds the world-map day buttons and animates the first one whose level result still differs from
 * what the map shows: finished, mouse found or stars. It waits that button's animationDelay, runs
 * its animation and stops, so at most one button animates per run. Buttons without a level are
 * logged and skipped, and levels without a result are skipped.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
    public class LevelSuccessAnimationWorldMapStep : WorldMapStep
    {
        public override IEnumerator Run(WorldMapScheduler scheduler)
        {
            WorldMapDayButton_UI[] levelList = GameObject.FindObjectsOfType<WorldMapDayButton_UI>();

            foreach (WorldMapDayButton_UI button in levelList)
            {
                if (!button.level)
                {
                    Debug.LogError(button.transform.HierarchyPath() + " has no level");
                    continue;
                }

                ScoreSystem.LevelResult result = ScoreSystem.GetLevelResult(button.level);
                if (result == null)
                    continue;

                if (result.finished != result.reallyFinished
                    || result.mouseFound != result.mouseDisplayedOnMap
                    || result.starsPreviouslyReached != result.starsReached)
                {
                    yield return new WaitForSeconds(button.animationDelay);

                    yield return button.ButtonAnimation();

                    yield break;
                }
            }
        }
    }
}
