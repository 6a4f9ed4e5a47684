/*
 * Calls a customer using the given WaitForNextClient value.
 */
namespace ALSATO.LevelScheduling
{
    public interface ICustomerCaller
    {
        void CallCustomer(WaitForNextClient nextClient);
    }
}
