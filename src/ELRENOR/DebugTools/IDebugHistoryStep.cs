using UnityEngine;

namespace ELRENOR.DebugTools
{
    /// <summary>
    /// One step of a debug history that draws gizmos and inspector UI; POI may return null when
    /// there is no point.
    /// </summary>
    public interface IDebugHistoryStep
    {
        void OnDrawGizmos(float gizmoSize);
        void OnDrawGizmosSelected(float gizmoSize);
        void OnInspectorUI();
        Vector3? POI();
    }
}
