/*
 * Tips that advance by one step each time Tick is called.
 */
namespace ALSATO
{
    public interface ITickableTip
    {
        void Tick();
    }
}
