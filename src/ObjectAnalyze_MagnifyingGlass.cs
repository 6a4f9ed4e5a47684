/*
 * Pointer-following glass that moves only after the top bar has begun and until the window reports
 * success. One frame after each enable it returns to its start position, and it can shrink away
 * and deactivate itself.
 */
using ALSATO.MiniGames.Fingerprint;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class ObjectAnalyze_MagnifyingGlass : Minigame_MovingDraggable
{
    [SerializeField]
    private Transform startPos;
	public RectTransform validateField;

    [HideInInspector]
    public ObjectAnalyzeMinigameWindow context;

    public override void OnEnable() {
        base.OnEnable();
        StartCoroutine(Wait());
    }

    private IEnumerator Wait() {
        yield return null;
        transform.position = startPos.position;
    }

    public override void Update() {
        if(context.success || !context.topBar.beginMinigame) return;

        base.Update();
    }

    public void Disappear() {
        transform.DOScale(Vector3.zero * 0.01f, 0.5f).SetEase(Ease.InBack).OnComplete(()=> {
            gameObject.SetActive(false);
		});
    }
}
