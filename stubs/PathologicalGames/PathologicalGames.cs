// Stand-in for the PathologicalGames pooling plug-in: the scripts import its namespace and call nothing in it.
namespace PathologicalGames
{
    internal static class Marker
    {
    }
}
