/*
 * Severity levels from 0 to 2, plus a contract for checks run against shared LD settings.
 */
namespace ALSATO
{
    public enum SanityCheckResult
    {
        Ok = 0,
        Warning = 1,
        Error = 2
    }

    public interface ILDSanityCheck
    {
        void LDSanityCheck(LDSharedSettings settings);
    }
}
