/*
 * One objective card inside the level's objective holder. Init fills its text and image and starts
 * listening for objective completion. Unlock plays the unlock animation, brings the card to the
 * front, and closes it after showDuration in level time unless the objective is completed first.
 * An animation event then fades out the holder's backdrop and sends a scaling particle from the
 * card to the objective's VFX point, opening the objective on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ALSATO;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Objective : ELRENORMono
{
	#pragma warning disable 0649
	[SerializeField] TextMeshProUGUI objectiveDescription;
	[SerializeField] Image objectiveImage;
    [SerializeField] int showDuration = 5000;

    [Space]
    [SerializeField] VFXScalingParticle particlePrefab;
    [SerializeField] Transform particleSpawnPoint;
    #pragma warning restore 0649

    Animator _Animator;

    readonly int anim_Unlock = Animator.StringToHash("unlock");
    readonly int anim_Close = Animator.StringToHash("close");
    readonly int anim_Completed = Animator.StringToHash("completed");

    /// <summary>
    /// The Animator is fetched lazily on first use, so triggers work whichever method runs first.
    /// </summary>
    Animator animator
    {
        get
        {
            if (!_Animator)
            {
                _Animator = GetComponent<Animator>();
            }
            return _Animator;
        }
        set
        {
            _Animator = value;
        }
    }

    UI_ObjectiveHolder holder;
    ALSATO.BaseObjective currentObjective;

    public void Init(Sprite sprite, string description, ALSATO.BaseObjective objective)
    {        
        holder = GetComponentInParent<UI_ObjectiveHolder>();

        objectiveDescription.text = Localization.Localize(description);
        objectiveImage.overrideSprite = sprite;
        currentObjective = objective;

		GameEventSystem.Events.objectiveCompleted.AddListener(OnObjectiveCompleted, this);
    }

    public void Unlock()
    {       
        animator.SetTrigger(anim_Unlock);              
        transform.SetAsLastSibling();
        
        StartCoroutine(WaitForClosing());
	}

    void ForceClose() {
        // Stopping coroutines first cancels the pending timed close, so the close trigger is not
        // fired a second time.
        StopAllCoroutines();
        animator.SetTrigger(anim_Close);
    }
    
    IEnumerator WaitForClosing() {
		yield return new ALSATO.WaitForDurationInLevel(showDuration);
		animator.SetTrigger(anim_Close);     
    }

    //Animation event
    public void PopParticleToVFXPoint() {
        holder.OnClose();

        // Anchors on the objective are initialized right before its VFX point's screen position is
        // read for the particle's end position.
        var anchors = currentObjective.GetComponents<ALSATO.Anchor>();
        foreach (var anchor in anchors)
        {
            anchor.InitAnchorPoints();
        }

        VFXManager.Instance.PopScalingParticle(
			particle : particlePrefab,
			startPosition : (Vector2)particleSpawnPoint.position,
			endPosition : currentObjective.vfxPoint.ScreenPosition,
			movementSpeed : 1200,
			scaleFactor : 2,

			onArrival : GameEventSystem.Events.openObjective
		);
	}

	void OnObjectiveCompleted() {
        // Completion events for an unsuccessful objective are ignored. On success the timed close
        // is cancelled and the listener removed, so the completed animation plays once.
        if (!currentObjective.IsSuccessfull) return;
        StopAllCoroutines();

        animator.SetTrigger(anim_Completed);
        
        GameEventSystem.UnregisterFromAllEvents (this);
    }

    void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
}
