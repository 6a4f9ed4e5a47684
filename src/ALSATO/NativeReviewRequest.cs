/*
 * RequestReview returns immediately without doing anything.
 */
using UnityEngine;

namespace ALSATO
{
    public class NativeReviewRequest
    {
        public static void RequestReview()
        {
            return;
        }
    }
}
