/*
 * The ALSATO.Helpers namespace: first-commit scripts import it and use none of its types.
 */
namespace ALSATO.Helpers
{
}
