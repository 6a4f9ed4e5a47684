/*
 * At levelReady, when the perk level is above 0 and a hero exists, sets the hero's speed to the
 * perk's effective value.
 */
using ALSATO;
using ELRENOR;

namespace RJ1.MetaGame
{
  internal class HermesPerk : GodPerk
  {
    public HermesPerk(MetaGameSystem system) : base("Hermes", system)
    {
      GameEventSystem.Events.levelReady.AddListener(OnLevelReady);
    }

    private void OnLevelReady(Level level)
    {
      if (Level > 0 && Hero.Instance)
        Hero.Instance.Speed = CurrentEffectiveValue;
    }
  }
}
