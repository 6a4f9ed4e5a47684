/*
 * The perk of Athena: it has its level and per-level values like every god, and no gameplay hook.
 */
namespace RJ1.MetaGame
{
  internal class AthenaPerk : GodPerk
  {
    public AthenaPerk(MetaGameSystem system) : base("Athena", system)
    {
    }
  }
}
