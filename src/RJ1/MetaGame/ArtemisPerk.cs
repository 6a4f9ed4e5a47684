/*
 * The perk of Artemis: it has its level and per-level values like every god, and no gameplay hook.
 */
namespace RJ1.MetaGame
{
  internal class ArtemisPerk : GodPerk
  {
    public ArtemisPerk(MetaGameSystem system) : base("Artemis", system)
    {
    }
  }
}
