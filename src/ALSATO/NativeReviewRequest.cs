/*
 * Stand-in for the platform's native store-review prompt: there is no store here, so RequestReview only counts
 * and logs the request.
 */
using UnityEngine;

namespace ALSATO
{
    public class NativeReviewRequest
    {
        public static int Requests { get; private set; }

        public static void RequestReview()
        {
            Requests++;
            Debug.Log("Store review requested: not available");
        }
    }
}
