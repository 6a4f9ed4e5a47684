/*
 * Runs an action on every live object of a type.
 */
using System;

namespace ELRENOR.Core
{
    public static class ForEach<T> where T : UnityEngine.Object
    {
        public static void Do(Action<T> action)
        {
            foreach (T item in UnityEngine.Object.FindObjectsOfType<T>())
            {
                action(item);
            }
        }
    }
}
