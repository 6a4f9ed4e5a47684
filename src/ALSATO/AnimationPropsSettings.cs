/*
 * Holds the inspector settings for a prop a character carries during an animation: where the prop
 * comes from, which hand holds it, when it appears and when it is released. The NotNull attribute
 * from ELRENOR marks the prefab as required. The other fields only store designer choices for the
 * code that reads them.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    /// <summary>
    /// Being Serializable, the struct is stored inline in whatever component holds it and edited
    /// there field by field.
    /// </summary>
    [System.Serializable]
    public struct AnimationPropsSettings
    {
        [NotNull("Missing object reference for property.")]
        [Tooltip("Object prefab to put in character's hand\nWill be instantiated if needed.")]
        [SerializeField]
        public GameObject propPrefab;

        [Tooltip("Don't create a new instance, there should have one free to pickup already created in the scene.\n")]
        [SerializeField]
        public bool pickupExistingOne;

        [Tooltip("Make the instance carried by the character not pickable by another.")]
        [SerializeField]
        public bool lockOnCharacter;

        [Tooltip(
            "Don't just pickup any instance in the seen, as the character should already carry the correct instance from a previous animation.")]
        [SerializeField]
        public bool characterShouldHaveIt;

        [Tooltip(
            "Don't remove the instance from the scene at release time\nif releasePropAtEnd is true, It'll remain at its current position\notherwise it'll remain in character's hand.")]
        [SerializeField]
        public bool keepInSceneAfterRelease;

        [Tooltip("Detach the instance from character at the end of animation.")]
        [SerializeField]
        public bool releasePropAtEnd;


        /// <summary>
        /// Both timings are plain integers, so their unit is set by the code that consumes them.
        /// </summary>
        [Tooltip("Wait that duration before popping the instance up")]
        [SerializeField]
        public int propShowTime;

        [Tooltip("Release the instance after that duration (from animation start)")]
        [SerializeField]
        public int propReleaseTime;

        [Tooltip("Put in character's right or left hand")]
        [SerializeField]
        public bool rightHand;

        /// <summary>
        /// This flag keeps the hand chosen by rightHand even when the mirrored clip plays.
        /// </summary>
        [Tooltip("When animation is lateralized, don't switch hand")]
        [SerializeField]
        public bool dontSwitchHandOnAlternateClip;
    }
}
