/*
 * Selects how the auto-complete search matches: array sorting or a Linq query.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType { ArraySort, Linq }
}
