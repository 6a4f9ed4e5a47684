/*
 * A kind of body: characters of this body type are animated by its animator controller.
 */
using UnityEngine;

namespace ALSATO
{
    public class CharacterBodyType : ScriptableObject
    {
        public RuntimeAnimatorController animationController;
    }
}
