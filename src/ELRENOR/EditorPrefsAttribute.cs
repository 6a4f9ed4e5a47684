/*
 * Marks a static developer setting kept in the editor's preferences, under label (the field's name when none).
 */
using System;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EditorPrefsAttribute : Attribute
    {
        public readonly string label;

        public EditorPrefsAttribute(string label = null)
        {
            this.label = label;
        }
    }
}
