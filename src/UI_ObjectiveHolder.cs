/*
 * Holds the objective cards for customer levels whose stars are blocked by objectives, and hides
 * itself in any other level. Once the number of objectives is announced, it activates only that
 * many cards. Each mission-started objective then fills and unlocks the next card in order and
 * darkens the screen with a half-opaque fade, which a card's close event fades back out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectiveHolder : ELRENORMono
{
    #pragma warning disable 0649

    [SerializeField] UI_Objective[] objectives;
    [SerializeField] Image blackFade;

    #pragma warning restore 0649

    int objectiveIndex;

    void Awake()
    {
        var currentLevel = ALSATO.LevelScheduling.LevelScheduler.Instance.CurrentLevel as ALSATO.CustomerLevel;

        if (currentLevel != null && currentLevel.starsBlockedByObjectives)
        {
            StartCoroutine(ActivateObjectives());

            GameEventSystem.Events.missionStarted.AddListener(InitializeObjective, this);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator ActivateObjectives()
    {
        var level = ALSATO.LevelScheduling.LevelScheduler.Instance.CurrentLevel as ALSATO.CustomerLevel;
        yield return new WaitForEvent(GameEventSystem.Events.numberOfObjectivesSet, this);

        var objectivesLength = objectives.Length;
        for (int i = 0; i < objectivesLength; i++)
        {
            // With 2 objectives only cards 0 and 1 stay active; a null level makes the lifted
            // comparison false and deactivates every card.
            objectives[i].gameObject.SetActive(i < level?.numberOfObjectives);
        }        
    }

    public void OnClose()
    {
        blackFade.DOFade(0, 0.5f);
    }

    void InitializeObjective(ALSATO.BaseObjective objective)
    {
        // Objectives beyond the number of cards are ignored.
        if (objectiveIndex >= objectives.Length) return;
        objectives[objectiveIndex].Init(objective.descriptionSprite, objective.description, objective);
        UnlockNextObjective();

        blackFade.enabled = true;
        blackFade.DOFade(0.5f, 0.5f);
    }

    void UnlockNextObjective()
    {
        objectives[objectiveIndex].Unlock();
        // The index advances after each unlock, so cards are used in array order, one per
        // objective.
        objectiveIndex++;
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }    
}
