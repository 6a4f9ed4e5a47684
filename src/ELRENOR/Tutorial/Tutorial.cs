/*
 * The ELRENOR.Tutorial namespace: first-commit scripts import it and use none of its types.
 */
namespace ELRENOR.Tutorial
{
}
