/*
 * On MainFrame's LoadingCanvas: touches PopupManager as the scene starts, so that its static constructor wires the
 * loading-screen request events before the first one is raised.
 */
using UnityEngine;

namespace ELRENOR
{
    public class LoadingCanvas : MonoBehaviour
    {
        void Awake()
        {
            _ = PopupManager.popupList;
        }
    }
}
