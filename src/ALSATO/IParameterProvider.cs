/*
 * Supplies a value of any requested type through one generic Get.
 */
namespace ALSATO
{
    public interface IParameterProvider
    {
        T Get<T>();
    }
}
