// Stand-in for the DemosInvasion plug-in: the scripts import its namespace and call nothing in it.
namespace DemosInvasion
{
    internal static class Marker
    {
    }
}
