/*
 * A game event that passes a Color to each listener.
 */
using System;
using UnityEngine;

namespace ELRENOR
{
    [Serializable]
    public class ColorEvent : GameEvent<Color>
    {
    }
}
