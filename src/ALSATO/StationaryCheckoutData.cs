/*
 * Checkout data: the customer plus the regular and golden checkout streaks.
 */
namespace ALSATO
{
    public struct StationaryCheckoutData
    {
        public Customer customer;
        public int checkoutStreak;
        public int goldenCheckoutStreak;
    }
}
