/*
 * A parameters asset of which the game has one: Instance loads it from Resources/Parameters/<type name>.
 */
using UnityEngine;

namespace ELRENOR
{
    public abstract class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        static T instance;

        public static string AssetPath => "Parameters/" + typeof(T).Name;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<T>(AssetPath);
                    if (instance == null)
                    {
                        Debug.LogError("Couldn't find " + typeof(T).Name + " at " + AssetPath);
                    }
                }
                return instance;
            }
        }
    }
}
