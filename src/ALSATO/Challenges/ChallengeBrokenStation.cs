/*
 * Breaks stations again and again while the level runs, and waits for a worker to repair them each
 * time. Play waits a random span in level time, then BreakStation puts every Station's listed
 * services out of order, swaps the balloon sprites, turns on the alarm, raises stationBreak, opens
 * an objective balloon and waits for stationFixed. CreateStateParams closes that balloon and sends
 * a worker to work on the objective and then move on. Work fills the progress bar and ends in
 * FixStation, whose stationFixed event releases the wait. The nested Disposable owns the listeners
 * and both waits, and OnLevelFinished cancels the waits so that Play can leave its loop.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.DebugServices;
using UnityEngine;
using UnityEngine.Events;

namespace ALSATO.Challenges
{
    public class ChallengeBrokenStation : ChallengeBase
    {
        [Header("Break station challenge"), Space(5), SerializeField]
        protected Animator alarmAnimator;

        /// <summary>
        /// The break delay is breakPeriodicity plus a random extra below breakRandomDelay, in the
        /// units of WaitForDurationInLevel. With 10000 and 5000, each break comes 10000 to 14999
        /// after the last repair.
        /// </summary>
        public int breakPeriodicity = 10000;
        public int breakRandomDelay = 5000;

        public Sprite replacementSprite;
        public List<Service> unavailableServices;

        [AnchorRef(iconName = "balloon", hideForward = true), SerializeField]
        private AnchorReference balloonPoint;
        
        public bool returnToPreviousPosition = true;

        /// <summary>
        /// This method is named in the AnchorRef attribute on returnPosition. It is true only when
        /// returnToPreviousPosition is off, and in that case CreateStateParams always sends the
        /// worker to returnPosition.
        /// </summary>
        [UsedImplicitly]
        public bool ReturnToGivenPoint()
        {
            return !returnToPreviousPosition;
        }
        
        [AnchorRef("ReturnToGivenPoint", iconName = "Target", maxCount = 1), SerializeField]
        private AnchorReference returnPosition;

        /// <summary>
        /// OnServiceBalloonCreated also reads this flag, so a balloon that spawns during a
        /// breakdown gets the replacement sprite too.
        /// </summary>
        private bool isBroken = false;

        private ObjectiveBallon balloon;
        private bool levelFinished;
        private static readonly int alarmID = Animator.StringToHash("alarm");

        private Disposable disposable;

        protected override IEnumerator Play(Level level)
        {
            levelFinished = false;
            // Dispose runs when the loop exits and unregisters every listener added under this
            // context before SendFinishedEvent.
            using (disposable = new Disposable(this, OnServiceBalloonCreated, OnLevelFinished))
            {
                while (!levelFinished)
                {
                    // The integer form of Random.Range leaves out its upper bound, so the offset
                    // lies in [0, breakRandomDelay).
                    int randomOffset = Random.Range(0, breakRandomDelay);
                    int nextBreakTime = breakPeriodicity + randomOffset;

                    disposable.waitDuration.Set(nextBreakTime);
                    yield return disposable.waitDuration;
                    // OnLevelFinished may have cancelled the wait. Without this check the station
                    // would break once more after the level ended.
                    if (levelFinished)
                        break;

                    // The nested coroutine returns only after stationFixed fires, so the next
                    // delay is counted from the repair and not from the break.
                    yield return BreakStation();
                }
            }
            SendFinishedEvent();
        }

        private void OnLevelFinished()
        {
            levelFinished = true;
            // The coroutine may be parked in either wait, so both are cancelled to let Play resume
            // and see levelFinished.
            disposable.waitRepair.CancelWait();
            disposable.waitDuration.CancelWait();
        }

        class Disposable : System.IDisposable
        {
            readonly object context;
            public readonly WaitForEvent waitRepair;
            public readonly WaitForDurationInLevel waitDuration;

            public Disposable(object context,
                UnityAction<GameObject> balloonAction,
                UnityAction levelFinishAction)
            {
                this.context = context;
                EventHolder events = GameEventSystem.Events;
                // The listeners are tagged with context so that Dispose can remove them all with
                // UnregisterFromAllEvents(context).
                events.onServiceBalloonCreated.AddListener(balloonAction.Invoke, context);
                events.levelFinished.AddListener(levelFinishAction.Invoke, context);

                // This waits on stationFixed, which FixStation raises at the end of Work.
                waitRepair = new WaitForEvent(events.stationFixed, context);
                // The wait starts at zero because Play sets the real duration before each use.
                waitDuration = new WaitForDurationInLevel(0);
            }

            public void Dispose()
            {
                GameEventSystem.UnregisterFromAllEvents(context);
            }
        }
        
        private void OnServiceBalloonCreated(GameObject go)
        {
            if (!isBroken) 
                return;
            
            // The balloon may not carry a ServiceBalloon. In that case the sprite is left alone.
            ServiceBalloon serviceBalloon = go.GetComponentInChildren<ServiceBalloon>();
            if (!serviceBalloon)
                return;

            serviceBalloon.ReplaceWithFakeService(replacementSprite, unavailableServices);
        }

        private void SetServicesState()
        {
            // The same call breaks and restores, because the current isBroken is passed to every
            // Station.
            ForEach<Station>.Do(s => s.SetIsOutOfOrder(isBroken, unavailableServices));
        }

        private void SetBalloonSprites()
        {
            ServiceBalloon[] balloons = BalloonManager.Instance.transform.GetComponentsInChildren<ServiceBalloon>();
            // Both balloon calls below go through one path: a null sprite is passed once the
            // station is fixed, and replacementSprite while it is broken.
            Sprite sprite = isBroken ? replacementSprite : null;
            for (int i = 0; i < balloons.Length; i++)
                balloons[i].ReplaceWithFakeService(sprite, unavailableServices);
        }

        private IEnumerator BreakStation()
        {
            // This guard stops a break from starting if the level has ended between the wait and
            // this call.
            if (levelFinished)
                yield break;
            isBroken = true;
            SetServicesState();
            SetBalloonSprites();
            SwitchAlarm(true);
            GameEventSystem.Events.stationBreak.Invoke();
            balloon = BalloonManager.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);
            
            // Resetting here means the wait completes only on a stationFixed raised after this
            // break.
            disposable.waitRepair.ResetEvent();
            yield return disposable.waitRepair;
        }

        private void FixStation()
        {
            isBroken = false;
            SetServicesState();
            SetBalloonSprites();
            SwitchAlarm(false);
            GameEventSystem.Events.stationFixed.Invoke();
        }

        public void Clicked()
        {
            // No click event is raised while there is no objective balloon. CreateStateParams
            // clears it once a worker has been sent.
            if (balloon)
                GameEventSystem.Events.objectiveClicked.Invoke(this);
        }

        private void SwitchAlarm(bool on)
        {
            if (alarmAnimator)
                alarmAnimator.SetBool(alarmID, on);
        }

        public override BaseParam[] CreateStateParams()
        {
            Vector3 returnToPosition;
            Hero heroBehaviour;
            // The assignment inside the condition also tests the Hero through Unity's object truth
            // check. If no Hero is found, the worker goes to returnPosition.
            if (returnToPreviousPosition && (heroBehaviour = FindObjectOfType<Hero>()))
            {
                returnToPosition = heroBehaviour.transform.position;
            }
            else
            {
                returnToPosition = returnPosition.WorldPosition;
            }
            // The objective balloon is closed as soon as a worker is sent, and Clicked does
            // nothing from then on.
            if (balloon)
            {
                balloon.Close();
                balloon = null;
            }
            ICharacterDestination destActor = new NavmeshPoint(returnToPosition, NavmeshPoint.SpaceParam.ScreenSpace);
            
            // The worker first works on this objective, then walks to the chosen point, which is
            // given in screen space.
            BaseParam[] actions = {
                new StateParams.WorkOnObjectiveStateParam(this){timedAnimation = workAnimation},
                new StateParams.MoveToParam(destActor)
            };

            return actions;
        }

        public override IEnumerator Work(CharacterBehaviour worker)
        {
            // Progress is the level time elapsed divided by workAnimation.duration. With a
            // duration of 2000, progress is 0.25 after 500 has passed. If the duration is 0, the
            // loop is skipped and the station is fixed at once.
            int currentTime = LevelScheduling.LevelScheduler.LevelTime;
            int startWorkTime = currentTime;
            int endWorkTime = startWorkTime + workAnimation.duration;
            while (currentTime < endWorkTime)
            {
                currentTime = LevelScheduling.LevelScheduler.LevelTime;
                SetProgress((currentTime - startWorkTime) / (float)workAnimation.duration);
                yield return null;
            }

            FixStation();
        }
    }
}
