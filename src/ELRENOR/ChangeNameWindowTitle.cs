/*
 * Renames the game's window. The player program has no window of its own, so the title is kept and logged.
 */
using UnityEngine;

namespace ELRENOR
{
    public static class ChangeNameWindowTitle
    {
        public static string Title { get; private set; } = Application.productName;

        public static void ChangeName(string oldTitle, string newTitle)
        {
            if (Title != oldTitle)
            {
                Debug.LogWarning("No window titled " + oldTitle);
                return;
            }
            Title = newTitle;
            Debug.Log("Window title: " + newTitle);
        }
    }
}
