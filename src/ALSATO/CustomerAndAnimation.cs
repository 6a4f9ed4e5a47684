/*
 * Bundles a customer with a timed animation so both travel as one value.
 */
namespace ALSATO
{
    public struct CustomerAndAnimation
    {
        public TimedAnimation animation;
        public Customer customer;
    }
}
