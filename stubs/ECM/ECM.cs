// Stand-in for Easy Character Movement (ECM): the scripts import its namespaces and call nothing in them.
namespace ECM.Components
{
    internal static class Marker
    {
    }
}

namespace ECM.Controllers
{
    internal static class Marker
    {
    }
}
