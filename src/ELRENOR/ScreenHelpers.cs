/*
 * Screen measures: the ratio of the screen's width to its height.
 */
using UnityEngine;

namespace ELRENOR
{
    public static class ScreenHelpers
    {
        public static float GetRealScreenRatio()
        {
            return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        }
    }
}
