/*
 * Base for in-level hints that compete for the single hint arrow. Each frame, Update calls
 * AbleToShowHint. It passes only when the hint is not already showing, the subclass wants to show
 * it, and level time has reached the subclass threshold. The hint then sends itself to
 * HintManager, which calls ShowingHint and HidingHint to keep showingHint in step.
 */
using ELRENOR;
using ALSATO.LevelScheduling;

namespace ALSATO
{
    public abstract class GameHint
    {
        protected bool showingHint = false;
        public abstract int Priority { get; }

        protected abstract int showHintAtLevelTime { get; }
        public abstract bool WantToShowHint();
        public abstract GameButton GetGameButtonHint();
        public abstract string GetStatusString();

        protected virtual void Init(EventHolder events)
        {
        }

        public void OnEnable()
        {
            using (GameEventSystem.Context(owner: this))
            {
                EventHolder events = GameEventSystem.Events;
                // Hooking levelFinished to OnDisable makes each hint drop its listeners and its
                // shown flag when a level ends. Init runs inside the same owner context, so
                // subclass listeners belong to the owner later passed to UnregisterFromAllEvents.
                events.levelFinished.AddListener(callback: OnDisable);

                Init(events: events);
            }
        }
        
        public virtual void OnDisable()
        {
            HidingHint();
            GameEventSystem.UnregisterFromAllEvents(owner: this);
        }
        
        public virtual void Update()
        {
            if (AbleToShowHint())
            {
                HintManager.Instance.RequestShowHint(gameHint: this);
            }
        }

        public virtual bool AbleToShowHint()
        {
            // Once a hint is shown it stops re-requesting, so HintManager's per-frame request list
            // only holds hints waiting for the arrow.
            if (showingHint)
                return false;

            if (!WantToShowHint())
                return false;

            return LevelScheduler.LevelTime >= showHintAtLevelTime;
        }

        public void ShowingHint()
        {
            showingHint = true;
        }

        public void HidingHint()
        {
            showingHint = false;
        }

        public override string ToString()
        {
            string hintNameString = GetType().ToString().Replace("ALSATO.", "");
            string hintShownString = showingHint ? "* " : "";
            string gameButtonString = GetGameButtonHint() ? GetGameButtonHint().name : "none";

            // Example: a shown MissionHint with no button gives "* MissionHint : none [110] at 0".
            return hintShownString + hintNameString  + " : " + gameButtonString + " [" + Priority + "] at " + showHintAtLevelTime;
        }
    }
}
