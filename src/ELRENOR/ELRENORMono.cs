/*
 * Base behaviour of the framework: caches its Transform and RectTransform, and runs its Init coroutine
 * when it starts.
 */
using System.Collections;
using UnityEngine;

namespace ELRENOR
{
    public class ELRENORMono : MonoBehaviour
    {
        Transform _transformCached;
        RectTransform _rectCached;

        public Transform transformCached => _transformCached != null ? _transformCached : (_transformCached = transform);

        public RectTransform rectCached => _rectCached != null ? _rectCached : (_rectCached = transform as RectTransform);

        void Start() => StartCoroutine(Init());

        public virtual IEnumerator Init()
        {
            yield break;
        }
    }
}
