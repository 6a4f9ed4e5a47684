/*
 * A balloon over an objective; clicking it clicks the objective (the matching step of a search).
 */
using UnityEngine;

namespace ALSATO
{
    public class ObjectiveBallon : Balloon
    {
        [Tooltip("Shown when the objective can fail")]
        [SerializeField] GameObject failMarker;

        BaseObjective objective;

        public void Init(BaseObjective objective, bool canFail)
        {
            this.objective = objective;
            // The prefab's sprite is kept unless the objective sets an override.
            if (objective.overrideBalloonSprite)
            {
                ChangeBalloonDisplayedSprite(objective.overrideBalloonSprite);
            }
            if (failMarker)
            {
                // The marker is optional; when it is present it shows whether this objective can
                // fail.
                failMarker.SetActive(canFail);
            }
        }

        protected override void OnClicked()
        {
            // A search objective is told which of its balloons was clicked, by the balloon's
            // position in its balloons list. Any other objective is clicked directly, and only
            // while the objective exists.
            if (objective is SearchObjective search)
            {
                search.OnClicked(search.balloons.IndexOf(this));
            }
            else if (objective)
            {
                objective.OnClicked();
            }
        }
    }
}
