/*
 * Base of the objectives where the hero works on a fixed object of the scene (push it, search it,
 * repair it). It starts with the shift: after startDelay a balloon asks for the hero, a click sends
 * the hero, and Work adds the frame time to workedTime until workDuration is reached, showing a
 * work gauge and the object's state for the progress. An interrupted work keeps its time, so the
 * next visit resumes it. When the work is done, EndWork ends the objective with success.
 */
using System.Collections;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;

namespace ALSATO
{
    public abstract class FixCreateObjective : BaseObjective
    {
        [AnchorRef(iconName = "balloon")] [SerializeField]
        public AnchorReference balloonPoint;

        [AnchorRef(iconName = "gauge")] [SerializeField]
        public AnchorReference gaugePoint;

        [SerializeField] protected int startDelay;
        [SerializeField] protected int waitBalloonDelay;
        [SerializeField] protected int workDuration = 3000;

        // The object's looks for the work progress: only states[currentState] is shown.
        [SerializeField] protected GameObject[] states = new GameObject[0];

        [SerializeField] protected SFX workSFX;
        [SerializeField] protected AudioMixerGroup audioMixerGroup;

        protected int workedTime;
        protected bool balloonReady;
        protected int currentState;

        ObjectiveBallon balloon;
        WorkGauge_UI workGauge;
        bool initialized;

        protected override void OnEnable()
        {
            base.OnEnable();
            GameEventSystem.Events.startOfShift.AddListener(StartObjective, this);
        }

        public override void StartObjective(Level level)
        {
            StartCoroutine(DelayedStart());
        }

        protected virtual IEnumerator DelayedStart()
        {
            balloonReady = false;
            yield return new WaitForDurationInLevel(startDelay);
            balloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(balloonPoint[0].WorldPosition, this, true);
            yield return new WaitForDurationInLevel(waitBalloonDelay);
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
            balloonReady = true;
        }

        public override void OnClicked()
        {
            if (!balloonReady)
            {
                return;
            }
            if (workedTime < workDuration)
            {
                GameEventSystem.Events.objectiveClicked.Invoke(this);
            }
            OnClickedSFX();
        }

        // The balloons of a several-step objective give the step's index.
        public virtual void OnClicked(int index)
        {
            OnClicked();
        }

        public override BaseParam[] CreateStateParams()
        {
            return new BaseParam[] { new StateParams.WorkOnObjectiveStateParam(this) };
        }

        public override IEnumerator Work(CharacterBehaviour worker)
        {
            if (balloon)
            {
                balloon.Close();
            }
            if (workSFX)
            {
                SFXSingletonPlayer.Instance.Play(workSFX, audioMixerGroup);
            }
            if (!workGauge && gaugePoint != null && gaugePoint.Count > 0)
            {
                workGauge = WorkGauge_UI.Create(gaugePoint[0].WorldPosition);
            }

            while (workedTime < workDuration)
            {
                yield return null;
                workedTime += (int)(Time.deltaTime * 1000);
                WorkProgress(Mathf.Clamp01((float)workedTime / workDuration));
                if (worker != null && worker.StateQueueCount() > 1) // another task was requested
                {
                    StopWorkSFX();
                    yield break;
                }
            }

            balloonReady = false;
            if (workGauge)
            {
                Destroy(workGauge.gameObject);
                workGauge = null;
            }
            StopWorkSFX();
            EndWork();
        }

        protected virtual void WorkProgress(float progress)
        {
            if (workGauge)
            {
                workGauge.SetProgress(progress);
            }
            int state = (int)(progress * (states.Length - 1));
            if (state != currentState)
            {
                currentState = state;
                ShowObjects(true);
            }
            SetGaugeProgess(progress);
        }

        protected virtual void StopWorkSFX()
        {
            if (workSFX)
            {
                SFXSingletonPlayer.StaticStop(workSFX);
            }
        }

        protected virtual void EndWork()
        {
            currentState = states.Length - 1;
            ShowObjects(true);
            End(true);
        }

        // Shows the current state's object and hides the others (all of them when show is false).
        protected void ShowObjects(bool show)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i])
                {
                    states[i].SetActive(show && i == currentState);
                }
            }
        }
    }
}
