/*
 * A behaviour of which one instance lives for the whole run: Instance finds it, or creates it on a new object kept
 * across scene loads. It runs its Init coroutine once it wakes.
 */
using System.Collections;
using UnityEngine;

namespace ELRENOR
{
    public abstract class AutoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            DontDestroyOnLoad(gameObject);
            StartCoroutine(Init());
        }

        public virtual IEnumerator Init()
        {
            yield break;
        }
    }
}
