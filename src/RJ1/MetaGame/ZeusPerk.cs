/*
 * For customer levels that can call the next customer, hides the customer-call bubble at perk
 * level 0 and otherwise sets its charge count to the perk's effective value.
 */
using ALSATO;
using ELRENOR;

namespace RJ1.MetaGame
{
  internal class ZeusPerk : GodPerk
  {
    public ZeusPerk(MetaGameSystem system) : base("Zeus", system)
    {
      GameEventSystem.Events.levelReady.AddListener(OnLevelReady);
    }

    private void OnLevelReady(Level level)
    {
      var cl = level as CustomerLevel;
      if (!cl) return;
      if (!cl.CanCallNextCustomer) return;

      var bubbleUi = UnityEngine.Object.FindObjectOfType<CreateCustomer_UI>();
      if (!bubbleUi) return;

      if (Level < 1)
      {
        bubbleUi.gameObject.SetActive(false);
        return;
      }

      bubbleUi.chargeCount = (int) CurrentEffectiveValue;
    }
  }
}
