namespace ALSATO
{
    /// <summary>
    /// Marks objects that can be returned to a starting state through a single Reset call.
    /// </summary>
    public interface IResetable
    {
        void Reset();
    }
}
