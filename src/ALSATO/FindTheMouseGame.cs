/*
 * A mouse that the Animator shows and hides, with sounds, on a per-shift schedule. OnEnable hides
 * it and registers OnStartOfShift. When a shift starts, the schedule's show and hide callbacks are
 * wired to Show and Hide, and its Tick coroutine runs. Found works only once: it stops every
 * coroutine, plays the catch effects and raises mouseFound. The cheat shows the first mouse found
 * for one appearance duration.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

namespace ALSATO
{
    /// <summary>
    /// Guarantees that Awake's GetComponent call finds an Animator.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class FindTheMouseGame : ELRENORMono
    {
        [SerializeField] public MultipleAppearanceParameters appearances = default;
        [LocalizedText]
        [SerializeField] private string messageMouseFound = "You've found Carl!";

        /* PROPERTIES */

        public string MessageMouseFound
        {
            get => messageMouseFound.Localize();
            set => messageMouseFound = value;
        }

        /* FIELDS */

        protected bool found = false;

        private Animator animator = default;

        /* MONOBEHAVIOUR */

        protected void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /* INSTANCE METHODS */

        public virtual void Show()
        {
            animator.SetTrigger("Show");
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<SoundParameters>.Instance.miniGameAMG);
        }

        public virtual void Hide()
        {
            animator.SetTrigger("Hide");
        }

        public virtual void Found()
        {
            // In this file, found is cleared only by CheatShowCoroutine, so a caught mouse ignores
            // further finds.
            if (found) return;
            found = true;

            // This halts the running appearances.Tick coroutine, so the schedule cannot show or
            // hide the mouse after it is caught.
            StopAllCoroutines();
            animator.SetTrigger("Found");

            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.mouseCatchedSFX, ScriptableObjectSingleton<SoundParameters>.Instance.miniGameAMG);
            GameEventSystem.Events.mouseFound.Invoke(this);
        }

        protected virtual void OnEnable()
        {
            // The mouse starts every enable hidden, before any shift schedule runs.
            Hide();

            using (GameEventSystem.GameEventContext context = GameEventSystem.Context(this))
            {
                context.startOfShift.AddListener(OnStartOfShift);
            }
        }

        protected virtual void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }
        private void CheatShowForDuration()
        {
            // This also stops appearances.Tick, so the regular schedule stays off until it is
            // started again.
            StopAllCoroutines();
            StartCoroutine(CheatShowCoroutine());
        }
        private IEnumerator CheatShowCoroutine()
        {
            // Lets a mouse that was already caught be found again.
            found = false;
            Show();

            yield return new WaitForDurationInLevel(appearances.Duration);
            Hide();
        }
        protected void OnStartOfShift(Level level)
        {
            if (appearances != null)
            {
                appearances.show += Show;
                appearances.hide += Hide;
                StartCoroutine(appearances.Tick());
            }
        }

        /* CHEAT */

        [CheatFunction(CheatCategory.InGame, true)]
        static void ShowMouse()
        {
            // Only one active instance is returned, so with several mice only one is shown.
            var mouse = FindObjectOfType<FindTheMouseGame>();

            if (!mouse)
            {
                CheatMessages.Display("No active mouse found".InColor(Color.red), 0f);
                return;
            }

            mouse.CheatShowForDuration();
        }
    }
}
