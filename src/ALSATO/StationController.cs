/*
 * The animated part of a station (its machine): perks change the animator's speed with the work durations.
 */
using UnityEngine;

namespace ALSATO
{
    public class StationController : MonoBehaviour
    {
        public Animator animator;
    }
}
