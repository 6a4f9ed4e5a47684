/*
 * A game event that passes a GameObject to each listener.
 */
using System;
using UnityEngine;

namespace ELRENOR
{
    [Serializable]
    public class GameObjectEvent : GameEvent<GameObject>
    {
    }
}
