/*
 * The place of a persistent customer in the scene: it asks from there, and comes back there once served.
 */
namespace ALSATO
{
    public class PersistentCustomerSpawnStation : Station
    {
        public override bool CanHeroWorkOnButton(Hero hero) => false;
    }
}
