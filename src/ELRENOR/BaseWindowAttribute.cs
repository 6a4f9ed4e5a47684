/*
 * Marks a field that holds a window prefab (the popups of PopupList).
 */
using System;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BaseWindowAttribute : Attribute
    {
    }
}
