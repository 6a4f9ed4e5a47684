/*
 * An object a character carries during an animation. It knows the prefab it comes from and its carrier;
 * a locked prop cannot be picked up by another character.
 */
using UnityEngine;

namespace ALSATO
{
    public class AnimationProp : MonoBehaviour
    {
        public GameObject prefab;
        public Character carrier;
        public bool locked;

        // Leaves the prop in the scene where it is.
        public void Drop()
        {
            transform.SetParent(null, true);
            carrier = null;
            locked = false;
        }
    }
}
