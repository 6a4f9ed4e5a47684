/*
 * An achievement: it counts, for the current profile, the raises of the game event named by
 * trigger, and is completed once the count reaches occurenceCount, which the achievement notification
 * window announces. Its slot in the achievements popup shows it and hands out rewardCount artefacts
 * once it is completed.
 */
using ELRENOR;
using UnityEngine;

public class AchievementDefinition : ScriptableObject
{
    [LocalizedText] public string titleLocaId;
    [LocalizedText] public string achievedDescription;
    [LocalizedText] public string unachievedDescription;
    public Sprite image;
    public int occurenceCount = 1;
    public int rewardCount = 1;
    [SerializeField] EventSource trigger = new EventSource();

    PlayerData.ProfileInt count;

    PlayerData.ProfileInt Count => count ?? (count = new PlayerData.ProfileInt("Achievement_" + name, 0));

    public bool Completed => Count.Value >= occurenceCount;

    // Percentage of the occurrences reached, from 0 to 100.
    public int Completion => occurenceCount <= 0 ? 100 : Mathf.Min(100, Count.Value * 100 / occurenceCount);

    void OnEnable()
    {
        if (trigger != null && !string.IsNullOrEmpty(trigger.eventName))
        {
            trigger.Listen(this, OnTriggered);
        }
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnTriggered()
    {
        if (!this)
        {
            // An unloaded asset counts no more.
            GameEventSystem.UnregisterFromAllEvents(this);
            return;
        }
        if (!Completed)
        {
            Count.Value++;
            if (Completed && PopupManager.popupList.achievementNotificationWindow)
            {
                PopupManager.PopWindow(PopupManager.popupList.achievementNotificationWindow).Init(this);
            }
        }
    }
}
