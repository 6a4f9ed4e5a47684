/*
 * A music asset: its clip, volume and whether it loops.
 */
using UnityEngine;

namespace ELRENOR
{
    public class Music : ScriptableObject
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop = true;
    }
}
