/*
 * A behaviour of which the scene holds one instance. Instance is that live instance, or null when there is none:
 * it is never created.
 */
using UnityEngine;

namespace ELRENOR
{
    public abstract class Singleton<T> : ELRENORMono where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        public static bool Exists() => Instance != null;

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
        }
    }
}
