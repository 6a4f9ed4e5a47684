/*
 * Shows or animates a decorative map character tied to one level. When the component is enabled,
 * it reads that level's saved result and fires the "unlocked" animator trigger if any star was
 * previously reached. When the firstResultPlayed event reports a button for the same level, it
 * activates the unlocked object and fires "unlock". The listener is added in Awake, and all event
 * registrations are removed in OnDestroy.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    /// <summary>
    /// Hide and show the decorating characters in the worldmaps depending on your progress
    /// </summary>
    class WorldMapCharacterVisibility : ELRENORMono
    {
        [SerializeField] CustomerLevel level;
        [SerializeField] GameObject lockedObject;
        [SerializeField] GameObject unlockedObject;
        [SerializeField] Animator animator;

        void Awake()
        {
            using (var context = ELRENOR.GameEventSystem.Context(this))
            {
                context.firstResultPlayed.AddListener(OnFirstResultPlayed);
            }
        }

        void OnEnable()
        {
            Setup();
        }

        void Setup()
        {
            var levelResult = ScoreSystem.GetLevelResult(level);

            // A missing result counts as zero stars, so a never-played level leaves the animator
            // untouched.
            var stars = 0;
            if (levelResult != null)
            {
                stars = levelResult.starsPreviouslyReached;
            }

            if (stars > 0)
            {
                animator.SetTrigger("unlocked");
            }
        }

        void OnDestroy()
        {
            ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
        }

        void OnFirstResultPlayed(WorldMapDayButton_UI firstResult)
        {
            // Only the first win of this character's own level matters; the buttons of other
            // levels are ignored.
            if (firstResult.level == this.level)
            {
                unlockedObject.SetActive(true);
                animator.SetTrigger("unlock");
            }   
        }
    }
}
