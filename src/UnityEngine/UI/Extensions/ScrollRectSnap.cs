/*
 * The navigation mode choice and the internal page-snapping contract for snapping scroll views.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
namespace UnityEngine.UI.Extensions{
    public enum NavigationMode {Auto, Manual}
    /// <summary>
    /// Being internal, this contract can only be implemented within its own assembly.
    /// </summary>
    internal interface IScrollSnap
    {
        // Function to change the page
        void ChangePage(int page);

        // Option to lerp or not
        void SetLerp(bool value);

        // Get current page
        int CurrentPage();

        // Start drag
        void StartScreenChange();
    }
}
