/*
 * The perk of Ares: it has its level and per-level values like every god, and no gameplay hook.
 */
namespace RJ1.MetaGame
{
  internal class AresPerk : GodPerk
  {
    public AresPerk(MetaGameSystem system) : base("Ares", system)
    {
    }
  }
}
