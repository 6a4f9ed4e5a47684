using UnityEngine;

namespace ALSATO
{
    /// <summary>
    /// Colours timeline lines whose name contains the given text.
    /// </summary>
    [System.Serializable]
    public struct timelineColor
    {
        public string nameContains;
        public Color lineColor;
    }
}
