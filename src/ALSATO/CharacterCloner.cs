/*
 * Makes a look-alike of a character for the mini-games: a copy of its object that keeps the body, the animation and
 * the face but loses what makes it act in the level (its behaviour, pointables and colliders).
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public static class CharacterCloner
    {
        public static Character Clone(Character character)
        {
            if (!character)
            {
                return null;
            }

            // Cloned under an inactive holder so that the stripped components never wake up.
            var holder = new GameObject("CharacterClone");
            holder.SetActive(false);
            Character clone = Object.Instantiate(character, holder.transform);
            clone.name = character.name;
            foreach (var behaviour in clone.GetComponentsInChildren<CharacterBehaviour>(true))
            {
                Object.DestroyImmediate(behaviour);
            }
            foreach (var pointable in clone.GetComponentsInChildren<Pointable>(true))
            {
                Object.DestroyImmediate(pointable);
            }
            foreach (var collider in clone.GetComponentsInChildren<Collider>(true))
            {
                Object.DestroyImmediate(collider);
            }

            clone.transform.SetParent(null, false);
            Object.Destroy(holder);
            return clone;
        }
    }
}
