/*
 * Drives the single hint arrow: owns the active GameHint instances, collects their show requests
 * each frame and points the arrow sprites at the button of the highest-priority one. Update runs
 * only while a level is active and the hint option is on. It first lets every hint update, each
 * possibly calling RequestShowHint, and then HandleRequests picks a winner and clears the list.
 * Shift, level, tutorial, intro and mission events switch the active flag, add or remove the
 * tutorial hint, or hide the arrow. currentHint and showingHint stay in step with the hint's own
 * flag through ShowHint and HideHint.
 */
using System.Collections.Generic;
using ELRENOR;
using static ELRENOR.PlayerData;
using UnityEngine;

namespace ALSATO
{
    public class HintManager : Singleton<HintManager>
    {
        [SerializeField]
        protected SpriteRenderer[] spriteRenderers;
        [SerializeField]
        [NotNull(message: "Missing object reference for property.")]
        protected Animator animator;

        private static string globalShowHintsKey = "ShowHints";
        /// <summary>
        /// Backing setting created with the ShowHints key and a default of true.
        /// </summary>
        private static ProfileBool globalShowHints = new ProfileBool(globalShowHintsKey, defaultValue: true);

        public static bool GlobalShowHintsOption
        {
            get => globalShowHints;
            set
            {
                globalShowHints.Value = value;
                // When a manager instance exists, the setter also shows or hides the arrow
                // sprites' GameObjects right away; without one, only the stored value changes.
                if (Instance)
                {
                    for (int i = 0; i < Instance.spriteRenderers.Length; i++)
                    {
                        Instance.spriteRenderers[i].gameObject.SetActive(value: value);
                    }
                }
            }
        }

        protected GameHint currentHint;
        protected List<GameHint> gameHints = new List<GameHint>();
        protected List<GameHint> hintRequests = new List<GameHint>();
        protected bool active = false;
        protected bool showingHint = false;
        private bool isInTuto;
        
        void OnEnable()
        {
            // Every enable starts from scratch: the built-in hints are recreated and enabled,
            // discarding any from an earlier enable, before the manager's listeners are registered
            // again.
            active = false;
            showingHint = false;
            currentHint = null;
            hintRequests.Clear();
            gameHints.Clear();

            // If you want to add a hint, do it here
            gameHints.Add(new RestockHint());
            gameHints.Add(new StationAskedHint());
            gameHints.Add(new ProductAskedHint());
            gameHints.Add(new MissionHint());

            foreach (GameHint gameHint in gameHints)
            {
                gameHint.OnEnable();
            }

            using (GameEventSystem.Context(owner: this))
            {
                EventHolder events = GameEventSystem.Events;
                events.startOfShift.AddListener(callback: OnStartOfShift);
                events.levelFinished.AddListener(callback: OnLevelFinished);
                events.levelLeft.AddListener(callback: OnLevelFinished);
                events.tutorialStarted.AddListener(callback: OnTutorialStarted);
                events.introFinished.AddListener(callback: OnIntroFinished);
                events.onCustomerOrderChanged.AddListener(callback: OnCustomerActionFinished);
                events.missionStarted.AddListener(callback: OnMissionStarted);
            }
        }

        private void OnMissionStarted(BaseObjective arg0) {
            HideHint();
        }

        public List<GameHint> GetHints()
        {
            return gameHints;
        }
        
        public List<GameHint> GetHintRequests()
        {
            return hintRequests;
        }

        private void OnIntroFinished()
        {
            active = false;
            // The tutorial hint is found by exact type. If present, it is hidden, removed from the
            // list and unsubscribed, and the manager stays inactive until the next shift starts.
            GameHint foundHint = gameHints.Find((GameHint t) => t.GetType() == typeof(TutorialHint));
            if (foundHint != null)
            {
                RequestHideHint(gameHint: foundHint);
                gameHints.Remove(item: foundHint);
                foundHint.OnDisable();
            }
        }

        private void OnTutorialStarted()
        {
            active = true;
            // Each tutorial start adds and enables a fresh TutorialHint, and the manager goes
            // active so that hint gets updated.
            TutorialHint tutorialHint = new TutorialHint();
            gameHints.Add(item: tutorialHint);
            tutorialHint.OnEnable();
        }

        void OnDisable()
        {
            HideHint();

            foreach (GameHint gameHint in gameHints)
            {
                gameHint.OnDisable();
            }

            GameEventSystem.UnregisterFromAllEvents(owner: this);
        }

        protected void OnStartOfShift(Level level)
        {
            // Levels 1 and 2 turn the whole GameObject off. In Unity this also calls OnDisable
            // here, which hides the arrow and unregisters the manager and every hint from events
            // until the object is enabled again.
            isInTuto = level.levelNumber == 1 || level.levelNumber == 2;
            if (isInTuto)
            {
                Debug.Log(message: string.Format("Playing level {0}, disabling HintManager...", level.levelNumber));
                gameObject.SetActive(value: false);
                active = false;
                return;
            }

            active = true;
        }

        protected void OnLevelFinished()
        {
            active = false;
            HideHint();
        }

        void Update()
        {
            if (!active)
                return;

            if (!GlobalShowHintsOption)
                return;

            UpdateGameHints();
            HandleRequests();
        }

        private void OnCustomerActionFinished(Customer arg0)
        {
        }

        protected void UpdateGameHints(bool deep = false)
        {
            // A hint's Update may add itself to hintRequests, which HandleRequests reads right
            // after in the same frame.
            for (int i = gameHints.Count; --i >= 0;)
            {
                gameHints[index: i].Update();
            }
        }
        
        protected void HandleRequests()
        {
            if (hintRequests.Count < 1)
            {
                return;
            }

            // Because the comparison is strict, ties go to the earliest request: with requests of
            // priority 80, 100 and 100, the first 100 wins.
            GameHint rqstWithMaxPrio = hintRequests[index: 0];

            for (int i = 1; i < hintRequests.Count; i++)
            {
                if (hintRequests[index: i].Priority > rqstWithMaxPrio.Priority)
                {
                    rqstWithMaxPrio = hintRequests[index: i];
                }
            }

            // Requests are rebuilt every frame and cleared at the end, so a hint that stops
            // wanting to show simply stops competing.
            if (currentHint == null)
            {
                // Need to show hint
                currentHint = rqstWithMaxPrio;
                ShowHint();
            }
            else if (rqstWithMaxPrio.Priority > currentHint.Priority)
            {
                // A new hint has an higher priority
                currentHint.HidingHint();
                currentHint = rqstWithMaxPrio;
                ShowHint();
            }

            // If the current hint has an higher priority ignore the request

            hintRequests.Clear();
        }

        public void RequestShowHint(GameHint gameHint)
        {
            if (gameHint == null)
                return;

            // A hint counts at most once per frame.
            if (hintRequests.Contains(item: gameHint))
                return;

            
            hintRequests.Add(item: gameHint);
        }

        public void RequestHideHint(GameHint gameHint)
        {
            if (gameHint == null)
                return;

            // Only the hint currently shown can hide the arrow; hide requests from any other hint
            // are ignored.
            if (currentHint != gameHint)
                return;

            HideHint();
        }

        protected void ShowHint()
        {
            if (currentHint == null)
                return;

            GameButton gameHintButton = currentHint.GetGameButtonHint();
            // Returning here leaves the sprites untouched and neither shown flag set, while
            // currentHint stays assigned, so requests of lower or equal priority still cannot take
            // the arrow.
            if (gameHintButton is BaseObjective)
            {
                // Objectives have hand animation.
                return;
            }

            AnchorPoint point = gameHintButton.hintPoint;
            if (point != null)
            {
                // With an anchor, the arrow sits at the anchor's world position moved 6 units
                // along negative z, turned so its up axis points opposite the anchor's screen
                // direction.
                transformCached.position = point.WorldPosition + new Vector3(0, 0, -6);
                transformCached.up = -point.ScreenDirection;
            }
            else
            {
                Vector3[] linkCorners = new Vector3[4];
                Pointable pointable = gameHintButton.GetComponentInChildren<Pointable>();
                if (pointable)
                {
                    pointable.GetWorldCorners(fourCornersArray: linkCorners);
                }
                else
                {
                    gameHintButton.gameObject.GetWorldCorners(fourCornersArray: linkCorners, parent: Camera.main.transform);
                }

                // Without an anchor, the arrow goes to the midpoint of the second and third
                // corners, taken from the pointable child or from the button's own bounds measured
                // against the main camera, and points straight up.
                Vector3 middlePoint = 0.5f * (linkCorners[1] + linkCorners[2]);
                transformCached.position = middlePoint;
                transformCached.up = Vector3.up;
            }

            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                // A sorting order this high keeps the arrow drawn above the scene's other sprites.
                spriteRenderers[i].sortingOrder = 32000;
                spriteRenderers[i].enabled = true;
            }

            showingHint = true;
            currentHint.ShowingHint();
        }

        public void RecomputeArrowPosition()
        {
            // Lets other code re-place the arrow after its target moves; it does nothing while no
            // arrow is shown.
            if (!showingHint)
                return;

            ShowHint();
        }

        protected void HideHint()
        {
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].enabled = false;
            }

            showingHint = false;
            // The hint's own flag is cleared too, so it can request the arrow again on a later
            // frame if its conditions still hold.
            currentHint?.HidingHint();
            currentHint = null;
        }
    }
}
