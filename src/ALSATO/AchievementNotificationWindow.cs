/*
 * The notice of an unlocked achievement (PopupList.achievementNotificationWindow): it shows the achievement's title.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

namespace ALSATO
{
    public class AchievementNotificationWindow : PopupBaseWindow
    {
        [SerializeField] TextMeshProUGUI title;

        public void Init(AchievementDefinition achievement)
        {
            title.SetText(Localization.Localize(achievement.titleLocaId));
        }
    }
}
