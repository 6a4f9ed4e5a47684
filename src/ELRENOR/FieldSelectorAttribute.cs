/*
 * Marks the flags field whose value selects which [SelectedField] fields of the same object apply.
 */
using UnityEngine;

namespace ELRENOR
{
    public class FieldSelectorAttribute : PropertyAttribute
    {
    }
}
