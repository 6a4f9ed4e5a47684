/*
 * A part the character builder assembles a character from, with the texture sets it can be painted with.
 */
using System;
using UnityEngine;

namespace ALSATO
{
    public abstract class CharacterAssemblage : ScriptableObject
    {
        [Serializable]
        public struct TexturesSet
        {
            public Texture texture;
            public Texture colorMask;
        }

        public TexturesSet[] textureSets;
    }
}
