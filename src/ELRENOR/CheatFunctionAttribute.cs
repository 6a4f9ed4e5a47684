/*
 * Marks a static method (public or not, with at most one argument) as a developer cheat that the cheat manager
 * lists under its category. CustomMenuDisplay names a static method of the same class whose result is shown as the
 * cheat's label; closeMenu hides the menu once the cheat has run.
 */
using System;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatFunctionAttribute : Attribute
    {
        public readonly CheatCategory category;
        public readonly bool closeMenu;

        public string CustomMenuDisplay { get; set; }

        public CheatFunctionAttribute(CheatCategory category, bool closeMenu = false)
        {
            this.category = category;
            this.closeMenu = closeMenu;
        }
    }
}
