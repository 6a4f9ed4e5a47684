// Stand-in for the RDG vibration plug-in: the scripts import its namespace and call nothing in it.
namespace RDG
{
    internal static class Marker
    {
    }
}
