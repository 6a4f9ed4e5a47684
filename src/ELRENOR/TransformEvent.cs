/*
 * A GameEvent subclass whose payload is a Transform, marked serializable.
 */
using System;
using UnityEngine;

namespace ELRENOR
{
    [Serializable]
    public class TransformEvent : GameEvent<Transform>
    {
    }
}
