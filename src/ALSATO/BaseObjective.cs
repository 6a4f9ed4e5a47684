/*
 * Base for level objectives. Subclasses start with a Level and report progress through
 * SetProgress, which updates the gauge, plays a sound, raises the global progress event and fires
 * the configured progress events. Initialize resets the finished state, pops up the gauge and,
 * unless atLevelEnd is DoNothing, hooks level end so that the objective ends itself. End may run
 * only once: it records the result, plays a result sound, notifies listeners, closes the gauge and
 * removes the work-animation props from the hero.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using System.Collections;
using ALSATO.LevelScheduling;

namespace ALSATO
{
public abstract class BaseObjective : GameButton
{
	
    [SerializeField]
    public int scoreForObjective = 50;
	
    public enum AtLevelEnd
    {
	    DoNothing,
	    Succeed,
	    Fail
    }

    [Header("Base Objective")]
    [Space(5)]

    [SerializeField]
    public ObjectiveGauge gauge;

    [SerializeField]
    public Sprite descriptionSprite;

    [LocalizedText]
    [SerializeField]
    public string successMessage = "";

    [Space(6)]
    [LocalizedText]
    [SerializeField]
    public string progressMessage = "";

    [SerializeField]
    public int scoreForProgress;
    [SerializeField]
    public int heartForProgress;

    [SerializeField]
    public bool useCustomMessagePosition;

    [SerializeField]
    public bool reverseGauge;

    [HideInInspector]
    public bool isPartOfComposite;

    [AnchorRef("UsingCustomMessagePosition", iconName = "score")]
    public AnchorReference customMessagePosition;

    [SerializeField]
    public Sprite overrideBalloonSprite;

    [SerializeField]
    public int showEndMessageDelay = 850;
    [SerializeField]
    public bool showProgress = true;

    [AnchorRef(iconName="sparkles")]
    [SerializeField]
    public AnchorReference vfxPoint;

    [SerializeField]
    protected bool canFail;

    [SerializeField, ConditionalHide("canFail", true)]
    protected TellStoryObjective failTellStory;

    [SerializeField, ConditionalHide("canFail", true)]
    public float appearTime;

    [HideInInspector]
    public Vector3 objectivePosition;

    [ContextMenuItem("fix obsolete boolean", "FixObsoleteFailAtLevelEnd")]
    [SerializeField]
    private AtLevelEnd atLevelEnd;

    [SerializeField]
    public TimedAnimation workAnimation;

    [SerializeField]
    protected bool playSoundOnProgress = true;

    public enum ProgressType
    {
	    Ratio,
	    Sequential
    }
    
    [System.Serializable]
    public class ProgressEvent
    {
	    [Tooltip("When the objective reaches this percentage, all functions associated will be called.")]
	    [Range(0f, 1f)]
	    public float percentage;
	    [Tooltip("Functions to call when the percentage is reached.")]
	    public UnityEngine.Events.UnityEvent OnReachedPercentage;
	    [Tooltip("Optional")]
	    public string name = "Progress Event";
    }

    [Space(6)]
    public ProgressType progressType;
    
    public ProgressEvent[] progressEvents;

    /// <summary>
    /// Progress at the previous RatioProgressEvents call; Initialize resets it to 0, so the first
    /// crossings are measured from zero.
    /// </summary>
    protected float previousProgress;
    /// <summary>
    /// Index of the next sequential event; it wraps around the array.
    /// </summary>
    private int curSequencialEvent;

    public abstract void StartObjective(Level level);

	public abstract int MaxCount
	{
		get;
	}

	public bool UsingCustomMessagePosition()
	{
		return useCustomMessagePosition;
	}

    protected override void OnDisable()
    {
        base.OnDisable();

        // Drops every GameEventSystem registration this objective made, including the level-end
        // listener if End never ran.
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public virtual IEnumerator Work(CharacterBehaviour characterBehaviour)
    {
	    yield break;
    }

	public virtual Vector3 MessagePosition
	{
		get
		{
			return useCustomMessagePosition ? customMessagePosition.WorldPosition : transformCached.position;
		}
	}
	
	public bool IsSuccessfull { get; private set; }

	public bool IsFinished { get; private set; }
	
	[LocalizedText] [SerializeField] string descriptionKey;
	public string description { get => descriptionKey; private set => descriptionKey = value; }

	protected virtual void Initialize()
	{
		// Does nothing while the scheduler is stopped.
		if (Singleton<LevelScheduler>.Instance.Stopped)
		{
			return;
		}

		IsFinished = false;

		if (gauge)
		{
			if (!isPartOfComposite)
			{
				// The gauge field is replaced by the popped window; composite members keep the
				// gauge they were given and skip Init.
				gauge = PopupManager.PopWindow<ObjectiveGauge>(gauge);
				gauge.Init(this, description);
				gauge.LaunchShowDescriptionForAWhile();
			}

			if (reverseGauge)
			{
				// A reverse gauge starts full, and SetGaugeProgess then shows 1 minus the
				// progress.
				gauge.SetProgress(1f);
			}
		}

		if (!isPartOfComposite)
		{
			GameEventSystem.Events.missionStarted.Invoke(this);
		}

		if (atLevelEnd != AtLevelEnd.DoNothing)
		{
			// Registered only for Succeed or Fail, and End removes it under the same test, so
			// atLevelEnd must not change between the two calls.
			GameEventSystem.Events.levelFinished.AddListener(ExecuteAtLevelEnd, this);
		}

		previousProgress = 0f;
	}
	
	void OnEnable()
	{
		base.OnEnable();
		objectivePosition = vfxPoint.WorldPosition;
	}
	
	void ExecuteAtLevelEnd()
	{
		// Succeed ends with success and Fail ends with failure; DoNothing never reaches this
		// method.
		End(atLevelEnd == AtLevelEnd.Succeed);
	}
	
	public virtual void SetProgress(float progress)
	{
		// Order: the gauge display, the sound, the global objectiveProgress event, then the
		// configured progress events.
		SetGaugeProgess(progress);
		PlaySFXProgress(progress);
		GameEventSystem.Events.objectiveProgress.Invoke(this);
		InvokeProgressEvents(progress);
	}
	
	protected virtual void SetGaugeProgess(float progress)
	{
		if (gauge)
		{
			gauge.SetProgress(reverseGauge ? (1 - progress) : progress);
		}
	}

	protected virtual void PlaySFXProgress(float progress)
	{
		// Progress of zero or less plays nothing and triggers no gauge animation.
		if (playSoundOnProgress && progress > 0)
		{
			SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.objectiveProgressSFX, SoundParameters.Instance.objectiveAMG);
			
			if (gauge)
			{
				gauge.PlayProgressAnimation();
			}
		}
	}
	
	protected virtual void InvokeProgressEvents(float progress)
	{
		if (progressEvents == null)
		{
			return;
		}

		switch (progressType)
		{
			case ProgressType.Ratio:
				RatioProgressEvents(progress, progressEvents);
				break;
			case ProgressType.Sequential:
				SequencialProgressEvents(progressEvents);
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}
	}

	protected void SequencialProgressEvents(ProgressEvent[] progressEvents)
	{
		if(progressEvents.Length == 0)
		{
			return;
		}

		// The progress value is ignored here: each call fires the next event in turn, so with
		// three events, calls 1 to 4 fire 0, 1, 2 and then 0. Taking the modulo before use also
		// keeps the index in range if the array shrinks.
		curSequencialEvent %= progressEvents.Length;
		progressEvents[curSequencialEvent].OnReachedPercentage.Invoke();
		curSequencialEvent++;
	}

	protected void RatioProgressEvents(float progress, ProgressEvent[] progressEvents)
	{
		// Fires each event whose percentage lies strictly between the previous and current
		// progress, in either direction, or equals the current progress when the previous progress
		// is non-zero. Example: going from 0.2 to 0.6 fires 0.5 (x 0.3, y -0.1) and 0.25; going
		// from 0 straight to exactly 0.5 does not fire 0.5. Events fire from the highest index
		// down.
		for (var i = progressEvents.Length-1; i >= 0; --i)
		{
			float percentage = progressEvents[i].percentage;
			float x = percentage - previousProgress;
			float y = percentage - progress;
			if (x * y < 0)
			{
				progressEvents[i].OnReachedPercentage.Invoke();
			}
			else if (y == 0 && previousProgress != 0)
			{
				progressEvents[i].OnReachedPercentage.Invoke();
			}
		}
		
		previousProgress = progress;
	}
	
	public virtual void End(bool success)
	{
		// A second call logs an error and changes nothing.
		if (IsFinished)
		{
			Debug.LogError("Objective " + name + " is already finished. Don't call End multiple times!");
			return;
		}

		if (atLevelEnd != AtLevelEnd.DoNothing)
		{
			GameEventSystem.Events.levelFinished.RemoveListener(ExecuteAtLevelEnd, this);
		}

		IsSuccessfull = success;
		IsFinished = true;

		if (success)
		{
			Debug.Log("Objective " + name + " success".InColor(Color.green));
			SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.objectiveCompletedSFX, SoundParameters.Instance.objectiveAMG);
		}
		else
		{
			Debug.Log("Objective " + name + " failure".InColor(Color.red));
			SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.objectiveFailedSFX, SoundParameters.Instance.objectiveAMG);
		}

		// objectiveEnded is not raised in level 1.
		if (Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber != 1)
		{
			GameEventSystem.Events.objectiveEnded.Invoke(this);
		}

		if (!isPartOfComposite)
		{
			GameEventSystem.Events.missionFinished.Invoke(this);
			if (success)
			{
				GameEventSystem.Events.objectiveCompleted.Invoke();
			}
			else
			{
				GameEventSystem.Events.objectiveFailed.Invoke(this);
			}
		}

		// The gauge is closed only while its window is active.
		if (gauge && gauge.gameObject.activeSelf)
		{
			gauge.End(success, isPartOfComposite);
		}

		// Erase Animation props for the whole level
		if (Hero.Instance != null)
		{
			workAnimation.RemoveProps(Hero.Instance.Character);
		}
	}

	
	/// <summary>
	/// Initialize passes description to gauge.Init, so an override made before Initialize also
	/// reaches the gauge at setup.
	/// </summary>
	public void OverrideDescription(string oDescription)
	{
		description = oDescription;
		if (gauge)
		{
			gauge.SetDescription(oDescription);
		}
	}

	[CheatFunction(CheatCategory.InGame)]
	private static void WinNextObjective()
	{
		var composite = FindObjectOfType<CompositeObjective>();
		if (composite)
		{
			var child = composite.objectivesToComplete;
			var progress = composite.progress;
			if (!child[progress].objective.IsSuccessfull)
			{
				child[progress].objective.End(true);
				if (child[progress].objective.gauge && !child[progress].objective.gauge.gameObject.activeSelf)
					child[progress].objective.gauge.End(true, true);
			}
		}
		else
		{
			var simpleObjective = FindObjectOfType<BaseObjective>();
			if (!simpleObjective.IsSuccessfull)
			{
				simpleObjective.End(true);
				if (simpleObjective.gauge && !simpleObjective.gauge.gameObject.activeSelf)
					simpleObjective.gauge.End(true, false);
			}
		}
	}
}
}
