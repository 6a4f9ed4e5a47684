/*
 * A Pointable whose hitboxes are looked up again at every test, for objects whose colliders come and go (a
 * character built or dressed at run time).
 */
using UnityEngine;

namespace ELRENOR
{
    public class DynamicPointable : Pointable
    {
        protected override Collider2D[] Hitboxes => GetComponentsInChildren<Collider2D>();
    }
}
