/*
 * Marks a reference field that must be assigned; message says what goes wrong without it.
 */
using UnityEngine;

namespace ELRENOR
{
    public class NotNullAttribute : PropertyAttribute
    {
        public readonly string message;

        public NotNullAttribute(string message = "Missing object reference.")
        {
            this.message = message;
        }
    }
}
