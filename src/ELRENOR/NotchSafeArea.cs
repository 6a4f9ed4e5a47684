/*
 * An empty component deriving from ELRENORMono that adds no members.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace ELRENOR
{
    public class NotchSafeArea :ELRENORMono
    {
    }
}
