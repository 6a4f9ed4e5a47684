/*
 * The perk of Aphrodite: it has its level and per-level values like every god, and no gameplay hook.
 */
namespace RJ1.MetaGame
{
  internal class AphroditePerk : GodPerk
  {
    public AphroditePerk(MetaGameSystem system) : base("Aphrodite", system)
    {
    }
  }
}
