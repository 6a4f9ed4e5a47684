/*
 * Once the perk level is at least 1, each restock ghost grants a score reward with a message near
 * the hero's nearest point on the button. Static fields stagger messages that arrive close
 * together.
 */
using ALSATO;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;

namespace RJ1.MetaGame
{
  internal class DionysusPerk : GodPerk
  {
    public DionysusPerk(MetaGameSystem system) : base("Dionysus", system)
    {
      GameEventSystem.Events.restockGhostCreated.AddListener(OnRestock);
    }

    private void OnRestock(GameButton gameButton)
    {
      if (Level < 1) return;

      var worldPositionOffset = Vector3.zero;

      // A message at the same level time steps down 0.45 more, one within 500 steps down 0.3, and
      // a later one restarts at 0: times 1000, 1000, 1200, 2000 give offsets 0, -0.45, -0.75, 0.
      if (LevelScheduler.LevelTime == lastDisplayedMessageTime)
        totalVerticalOffset -= 0.45f;
      else if (LevelScheduler.LevelTime - lastDisplayedMessageTime < 500)
        totalVerticalOffset -= 0.3f;
      else
        totalVerticalOffset = 0f;

      worldPositionOffset += Vector3.up * totalVerticalOffset;

      if (totalNumberDisplayed % 2 == 0) worldPositionOffset += Vector3.right * 0.4f;

      SendRewardFromPosition(gameButton.GetNearestCharacterPoint(Hero.Instance).WorldPosition + worldPositionOffset,
        Localization.Localize("GUI_Perk_Dionysus_Message"));

      lastDisplayedMessageTime = LevelScheduler.LevelTime;
      totalNumberDisplayed++;
    }

    private static int lastDisplayedMessageTime;
    private static int totalNumberDisplayed;
    private static float totalVerticalOffset;
  }
}
