/*
 * Pairs a customer with its service chain combo count.
 */
namespace ALSATO
{
    public struct IntAndCustomer
    {
        public int serviceChainCombo;
        public Customer customer;
    }
}
