/*
 * When a customer level starts loading, its tray size is set to the perk's effective value,
 * truncated; other levels are left alone.
 */
using ELRENOR;
using ALSATO;

namespace RJ1.MetaGame
{
  internal class HephaestusPerk : GodPerk
  {
    public HephaestusPerk(MetaGameSystem system) : base("Hephaestus", system)
    {
      var events = GameEventSystem.Events;
      events.startingLevelLoad.AddListener(OnStartingLevelLoad);
    }

    private void OnStartingLevelLoad(Level level)
    {
      var cl = level as CustomerLevel;
      if (!cl) return;

      cl.traySize = (int) CurrentEffectiveValue;
    }
  }
}
