/*
 * The ELRENOR.GUIEffect namespace: the perk popup imports it and calls nothing in it.
 */
namespace ELRENOR.GUIEffect
{
    internal static class Marker
    {
    }
}
