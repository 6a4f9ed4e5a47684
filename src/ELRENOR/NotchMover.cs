/*
 * An empty component deriving from ELRENORMono that adds no members.
 */
using UnityEngine;

namespace ELRENOR
{
    public class NotchMover : ELRENORMono
    {
    }
}
