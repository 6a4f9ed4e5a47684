/*
 * Marks a string field that holds a localization key rather than a text.
 */
using UnityEngine;

namespace ELRENOR
{
    public class LocalizedTextAttribute : PropertyAttribute
    {
    }
}
