/*
 * Exposes a counted set of text fields addressed by index, each with a name and a readable,
 * writable value.
 */
namespace ALSATO
{
    public interface ILocalizationAuto
    {
        int fieldCount { get; }

        string GetFieldName(int fieldIndex);

        void SetFieldValue(int fieldIndex, string value);

        string GetFieldValue(int fieldIndex);
    }
}
