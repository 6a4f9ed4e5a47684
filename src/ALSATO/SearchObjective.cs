/*
 * Runs a search made of several independent steps, each with its own balloon, hero and gauge
 * anchors, work duration, animation and optional tell story. DelayedStart creates one balloon per
 * step, so balloons is indexed like steps. Clicking a balloon makes its step current, and Work
 * accumulates that step's time in milliseconds until its duration is reached. Each step keeps its
 * own worked time and progress, so switching to another step and back resumes where it stopped.
 * The objective ends once every step flagged completeToWin is done, after leftover gauges and
 * balloons are cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO
{
    public class SearchObjective : FixCreateObjective
    {
        public List<ObjectiveBallon> balloons = new List<ObjectiveBallon>();
        /// <summary>
        /// Number of steps flagged completeToWin, counted in OnEnable; the win check compares
        /// stepsCompleted against it.
        /// </summary>
        private int stepsToComplete;
        private int stepsCompleted;
        private float currentProgress;
        
        [Serializable]
        public struct Step
        {
            /// <summary>
            /// Runtime state, hidden from the inspector: elapsed milliseconds, the step's gauge,
            /// its 0 to 1 progress and whether it finished.
            /// </summary>
            [HideInInspector]
            public int workedTime;
            [HideInInspector]
            public WorkGauge_UI workGauge;
            [HideInInspector]
            public float progress;
            [HideInInspector] 
            public bool complete;
            
            public int workDuration;
            public TellStoryObjective tellStory;
            public bool completeToWin;            
            public ProgressEvent[] progressEvent;
            public TimedAnimation workAnimation;
            public Pointable pointable;
        }

        [SerializeField] private Step[] steps;

        private int currentObjective;

        public override int MaxCount => GetStepsToComplete();

        private int GetStepsToComplete()
        {
            int stepsToComplete = 0;
            for (int i = 0; i < steps.Length; i++)
            {
                if (steps[i].completeToWin)
                    stepsToComplete++;
            }

            return stepsToComplete;
        }

        protected override void OnEnable()
        {
            stepsToComplete = 0;
            for (int i = 0; i < steps.Length; i++)
            {
                if (steps[i].completeToWin)
                    stepsToComplete++;
                
                // Zero values in the inspector are replaced by defaults: speed 1 and a 0.2 blend
                // length.
                if (steps[i].workAnimation.speed == 0)
                {
                    steps[i].workAnimation.speed = 1;
                }

                if (steps[i].workAnimation.blendLength == 0)
                {
                    steps[i].workAnimation.blendLength = 0.2f;
                }
            }
            // Starting at -1 makes the first click on any balloon count as a switch.
            currentObjective = -1;
            base.OnEnable();
        }

        protected override IEnumerator DelayedStart()
        {
            balloonReady = false;
            yield return new WaitForDurationInLevel(startDelay);
            for (int i = 0; i < steps.Length; i++)
            {
                // Balloon i is placed at balloonPoint[i], so balloonPoint needs at least one entry
                // per step.
                balloons.Add(Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(balloonPoint[i].WorldPosition, this, true));
            }
            yield return new WaitForDurationInLevel(waitBalloonDelay);
            Initialize();
        }

        public override void OnClicked(int index)
        {
            if (balloons.Count <= 0) return;
            
            OnClickedSFX();

            if (currentObjective != index && !steps[index].complete)
            {
                // Switching steps stops this objective's running coroutines before
                // currentObjective changes.
                StopAllCoroutines();

                currentObjective = index;
                workAnimation = steps[index].workAnimation;
                
                if (balloons[currentObjective] != null)
                {
                    balloons[currentObjective].Close();
                }

                //recreate all balloon if needed (could be some left when another one was resetting
                for (int i = 0; i < steps.Length; i++)
                {
                    // Insert followed by RemoveAt(i + 1) replaces the null slot in place, so every
                    // balloon keeps the index of its step.
                    if (balloons[i] == null && steps[i].complete == false && steps[i].workGauge == null)
                    {
                        balloons.Insert(i, Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(
                            balloonPoint[i].WorldPosition, this, true));
                        balloons.RemoveAt(i+1);
                    }
                }

                // A null slot marks the step as taken; the loop above recreates its balloon on a
                // later switch only if the step is neither complete nor holds a gauge.
                balloons[currentObjective] = null;
            }
            
            // Clicks are forwarded until the step's worked time passes its duration.
            if (steps[index].workedTime <= steps[index].workDuration)
                GameEventSystem.Events.objectiveClicked.Invoke(this);
        }

        public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
        {
            return heroPoints[currentObjective];
        }

        public override IEnumerator Work(CharacterBehaviour worker)
        {
            if (workSFX)
                SFXSingletonPlayer.Instance.Play(workSFX, audioMixerGroup);
            
            if (!steps[currentObjective].workGauge)
            {
                // A step keeps its gauge between visits, so the gauge is created only on the first
                // visit and starts from the stored progress.
                steps[currentObjective].workGauge = WorkGauge_UI.Create(gaugePoint[currentObjective].WorldPosition);
                steps[currentObjective].workGauge.transform.parent.SetParent(transform, true);

                steps[currentObjective].workGauge.SetProgress(steps[currentObjective].progress);
                currentState = 0;
            }

            while (steps[currentObjective].workedTime < steps[currentObjective].workDuration)
            {
                yield return new WaitForEndOfFrame();
                // Frame time is truncated to whole milliseconds, e.g. 0.0167 s adds 16.
                steps[currentObjective].workedTime += (int) (Time.deltaTime * 1000);
                steps[currentObjective].progress = (float) steps[currentObjective].workedTime / steps[currentObjective].workDuration;

                InvokeProgressEvents(steps[currentObjective].progress);
                // Progress maps onto the state list: with 4 states, progress 0.5 gives (int)(0.5 *
                // 3) = 1.
                currentState = (int) (steps[currentObjective].progress * (states.Length - 1));
                
                if (!steps[currentObjective].workGauge)
                    yield break;
                
                steps[currentObjective].workGauge.SetProgress(steps[currentObjective].progress);
                
                // Leaving early keeps workedTime and progress stored in the step, so a later visit
                // continues from there.
                if (worker.StateQueueCount() > 1)// another task was request, we must stop
                {
                    StopWorkSFX();
                    yield break;
                }
            }
            
            currentState = states.Length - 1;
            DestroyImmediate(steps[currentObjective].workGauge.gameObject);

            StopWorkSFX();
            ShowObjects(true);
            steps[currentObjective].complete = true;
            
            if (steps[currentObjective].completeToWin)
            {
                stepsCompleted++;
                
                // For three winning steps, the second completed one reports (1 / 3) * 2, about
                // 0.67.
                currentProgress = (1f / stepsToComplete) * stepsCompleted;
                SetProgress(currentProgress);
            }
            else
            {
                // A finished step that does not count toward the win can no longer be clicked.
                steps[currentObjective].pointable.enabled = false;
            }

            if (steps[currentObjective].tellStory != null)
            {
                steps[currentObjective].tellStory.gameObject.SetActive(true);
                steps[currentObjective].tellStory.StartObjective(null);
            }

            // With no completeToWin steps both counters are 0, so the first finished step ends the
            // objective.
            if (stepsCompleted == stepsToComplete)//ready to end, must close other work
            {
                
                foreach (var s in steps)
                {
                    if (s.workGauge)
                        DestroyImmediate(s.workGauge.gameObject);
                }
                
                
                for (int i = 0; i < steps.Length; i++)
                {
                    if (balloons[i] != null && i != currentObjective)
                    {
                        balloons[i].Close();
                        balloons[i] = null;
                    }
                }
                
                // The current step's slot is already null, so every balloon has been closed before
                // the list is cleared.
                balloons.Clear();

                yield return null;

                End(true);
            }
        }

        public override BaseParam[] CreateStateParams()
        {
            return new[] {new StateParams.WorkOnObjectiveStateParam(this)};
        }
        
        /// <inheritdoc />
        protected override void InvokeProgressEvents(float progress)
        {
            // Returns early when the shared progressEvents field is null; otherwise it dispatches
            // the current step's own progressEvent array by progressType, and any other type
            // throws.
            if (progressEvents == null)
                return;

            switch (progressType)
            {
                case ProgressType.Ratio:
                    RatioProgressEvents(progress, steps[currentObjective].progressEvent);
                    break;
                case ProgressType.Sequential:
                    SequencialProgressEvents(steps[currentObjective].progressEvent);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    
}
