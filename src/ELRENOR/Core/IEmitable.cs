using System;


namespace ELRENOR.Core
{
    /// <summary>
    /// Emitted items report the runtime type of their payload.
    /// </summary>
    public interface IEmitable
    {
        Type PayloadType { get; }
    }
}
