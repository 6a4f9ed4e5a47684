/*
 * Tells whether the device is off line.
 */
using UnityEngine;

namespace ALSATO
{
    public static class InternetCheck
    {
        public static bool OffLine() => Application.internetReachability == NetworkReachability.NotReachable;
    }
}
