/*
 * The perk of Apollo: it has its level and per-level values like every god, and no gameplay hook.
 */
namespace RJ1.MetaGame
{
  internal class ApolloPerk : GodPerk
  {
    public ApolloPerk(MetaGameSystem system) : base("Apollo", system)
    {
    }
  }
}
