/*
 * Moves a scene object toward destination anchors while the hero works on it, dragging the hero,
 * the objective's own transform and its balloon and hero anchors along by the same offset. Offsets
 * are captured in OnEnable, and WorkProgress interpolates the object from startPoint to the
 * current destination as work progress goes from 0 to 1. With an appearance schedule, each show
 * event starts one push and EndWork advances progressID to the next destination and duration. The
 * base end logic runs only after the last push, and without a schedule a single push starts on
 * StartObjective.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace ALSATO
{
    public class PushObjective : FixCreateObjective
    {
        [SerializeField] private Transform objectToMove;
        [AnchorRef(iconName = "AngryArrow")] [SerializeField]
        public AnchorReference destinationPoint;

        private Vector3 startPoint;
        /// <summary>
        /// Hero look-at target captured on the first WorkProgress call of each push and then shifted with the
        /// object, so the hero keeps facing the same relative point.
        /// </summary>
        private Vector3? startTarget;
        private Vector3 startHeroPoint;
        private Vector3 startBalloonPoint;
        /// <summary>
        /// Fixed offset from the hero anchor to the object, used to keep the hero at the same place
        /// relative to the object while it moves.
        /// </summary>
        private Vector3 difference;
        private Vector3 differenceObjective;

        private Character hero;

        public UnityEvent onBeginPush; 
        public UnityEvent onStopPush;
        
        [SerializeField] private int[] workDurations;
        
        private bool moving;

        /// <summary>
        /// Index of the current push; it selects the destination anchor and the entry of
        /// workDurations.
        /// </summary>
        private int progressID;

        public override int MaxCount
        {
            get => appearances.Count <= 0 ? 1 : appearances.Count;
        }
        public MultipleAppearanceParameters appearances;
        
        [SerializeField] private ALSATO.TellStoryObjective resultTellStory;

        private void OnEnable()
        {
            base.OnEnable();
            startPoint = objectToMove.position;
            
            difference = startPoint - heroPoints[0].WorldPosition;
            differenceObjective = startPoint - this.transform.position;
            hero = Hero.Instance.GetComponent<Character>();
            startHeroPoint = heroPoints[0].ScreenOffset;
            startBalloonPoint = balloonPoint[0].ScreenOffset;

            if (appearances.Count > 0)
            {
                appearances.show += NextPush;
                StartCoroutine(appearances.Tick());
                if (workDurations.Length > 0)
                    workDuration = workDurations[0];
            }
        }
        
        private void NextPush()
        {
            // Each new push starts from where the previous one left the object and its anchors.
            startPoint = objectToMove.position;
            startHeroPoint = heroPoints[0].ScreenOffset;
            startBalloonPoint = balloonPoint[0].ScreenOffset;
            startTarget = null;
            StartCoroutine(DelayedStart());
        }
        
        public override void StartObjective(Level level)
        {
            if (appearances.Count == 0)
            {
                StartCoroutine(DelayedStart());
            }
        }
        
        public override void OnClicked()
        {
            if (!balloonReady)
                return;
            if (appearances.Count == 0 || workDurations.Length == 0)
            {
                if (workedTime < workDuration)
                {
                    GameEventSystem.Events.objectiveClicked.Invoke(this);
                }
            }
            else
            {
                if (workedTime < workDurations[progressID])
                {
                    GameEventSystem.Events.objectiveClicked.Invoke(this);
                }
            }
            
            OnClickedSFX();
        }

        protected override void WorkProgress(float progress)
        {
            if (!moving)
            {
                moving = true;
                onBeginPush?.Invoke();
            }

            if (!startTarget.HasValue)
                startTarget = hero.lookAtTarget;
            // Linear interpolation: from (0,0,0) to a destination at (4,0,0) with progress 0.5 the
            // object sits at (2,0,0), and the hero sits at that point minus difference.
            objectToMove.position = startPoint + (destinationPoint[progressID].WorldPosition - startPoint) * progress;
            hero.transform.position = objectToMove.position - difference;
            // The cast to Vector2 sets the objective's z to 0.
            transform.position = (Vector2)(objectToMove.position - differenceObjective);
            hero.lookAtTarget = startTarget + (objectToMove.position - startPoint);
            heroPoints[0].ScreenOffset = startHeroPoint + (objectToMove.position - startPoint);
            balloonPoint[0].ScreenOffset = startBalloonPoint + (objectToMove.position - startPoint);
            // With a schedule the base progress reporting is skipped, and EndWork reports progress
            // per push instead.
            if (appearances.Count == 0)
                base.WorkProgress(progress);
        }

        protected override void StopWorkSFX()
        {
            base.StopWorkSFX();
            
            //Because the guy will be spawned AFTER you released the mouse, OnMouseExit won't be triggered, so we need to disable pointable
            pointable.enabled = false;
            pointable.enabled = true;
            
            onStopPush?.Invoke();
            moving = false;
        }

        public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
        {
            return heroPoints[0];
        }

        protected override void EndWork()
        {
            progressID++;
            workedTime = 0;
            // For three appearances, finishing the first push reports 1 / 3.
            SetProgress((float)progressID / MaxCount);
            
            if (resultTellStory)
            {
                if (!resultTellStory.gameObject.activeSelf)
                {
                    resultTellStory.gameObject.SetActive(true);
                    resultTellStory.multipleStories = true;
                    resultTellStory.StartObjective(null);
                }
                else
                {
                    resultTellStory.AskToTellStory();
                    resultTellStory.LaunchTellStory();
                }
            }
            
            if (progressID >= appearances.Count)
            {
                base.EndWork();
            }
            else
            {
                if (workDurations.Length > 0)
                    workDuration = workDurations[progressID];
            }
        }
    }
}
