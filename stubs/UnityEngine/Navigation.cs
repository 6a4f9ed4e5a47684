// Stand-in for the navigation and sorting components the scripts look up: UnityEngine.AI.NavMeshSurface (the
// navigation-mesh package's component; no navigation mesh is baked) and UnityEngine.Rendering.SortingGroup (keeps
// its sorting values).
namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}
