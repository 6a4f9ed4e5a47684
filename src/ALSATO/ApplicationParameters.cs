/*
 * Screen settings of the application: the widest ratio shown without correction (maxRatio), and for each screen
 * ratio the orthographic size of the game cameras; NearestRatio picks the entry closest to a ratio.
 */
using System;
using UnityEngine;
using ELRENOR;

namespace ALSATO
{
    public class ApplicationParameters : ScriptableObjectSingleton<ApplicationParameters>
    {
        [Serializable]
        public class ScreenRatio
        {
            public float ratio;
            public float cameraZoom;
        }

        public float maxRatio = 16f / 9f;
        public ScreenRatio[] screenRatios;

        public ScreenRatio NearestRatio(float ratio)
        {
            ScreenRatio nearest = null;
            foreach (ScreenRatio candidate in screenRatios)
            {
                if (nearest == null || Mathf.Abs(candidate.ratio - ratio) < Mathf.Abs(nearest.ratio - ratio))
                {
                    nearest = candidate;
                }
            }
            return nearest;
        }
    }
}
