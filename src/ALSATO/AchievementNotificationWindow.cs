/*
 * The notice of an unlocked achievement (PopupList.achievementNotificationWindow).
 */
using ELRENOR;

namespace ALSATO
{
    public class AchievementNotificationWindow : PopupBaseWindow
    {
    }
}
