/*
 * Helpers on lists and arrays: index checks, wrapping and random picks, copies.
 */
using System.Collections.Generic;

namespace ELRENOR.Core
{
    public static class CollectionsExtensions
    {
        public static readonly object[] EmptyObjects = new object[0];

        public static bool InRange<T>(this IList<T> list, int index) => index >= 0 && index < list.Count;

        /// <summary>
        /// The element at index wrapped into the list: with 3 elements, 4 gives the second and -1 the last.
        /// </summary>
        public static T Modulo<T>(this IList<T> list, int index) => list[(index % list.Count + list.Count) % list.Count];

        /// <summary>
        /// A random element, or the default value of an empty list.
        /// </summary>
        public static T GetElementAtRandomIndex<T>(this IList<T> list) =>
            list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];

        public static T RemoveRandomElement<T>(this List<T> list)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
            T element = list[index];
            list.RemoveAt(index);
            return element;
        }

        /// <summary>
        /// A new array holding the same elements.
        /// </summary>
        public static T[] GetCopy<T>(this T[] array) => (T[])array.Clone();

        public static List<T> ToList<T>(this T[] array) => new List<T>(array);
    }
}
