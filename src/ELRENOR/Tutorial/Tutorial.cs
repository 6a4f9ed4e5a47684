/*
 * The ELRENOR.Tutorial namespace: scripts import it and use none of its types.
 */
namespace ELRENOR.Tutorial
{
}
