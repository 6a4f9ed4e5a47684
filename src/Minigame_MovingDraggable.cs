/*
 * Moves the object toward the pointer each frame while the mouse button is held, using a short
 * tween. It is placed half a unit up and left of the pointer. The glow is hidden while the button
 * is held and shown on release, and each press raises the tutorial input event.
 */
using UnityEngine;
using DG.Tweening;
using ELRENOR;
using UnityEngine.EventSystems;

public abstract class Minigame_MovingDraggable : MonoBehaviour {

    [SerializeField]
    private GameObject glow;
    private Vector3 touchOffset;
    private Vector2 desiredPos;

    public virtual void OnEnable() {
        touchOffset = Vector3.up * 0.5f - Vector3.right * 0.5f;
    }

	public virtual void Update() {

		if (Input.GetMouseButtonDown(0)) {
            GameEventSystem.Events.miniGameTutorialInput.Invoke();
            desiredPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) + touchOffset;
            glow.SetActive(false);
            transform.DOMove(desiredPos, 0.1f);
        }

        if (Input.GetMouseButton(0)) {
            desiredPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) + touchOffset;
            transform.DOMove(desiredPos, 0.1f);
        }

        if (Input.GetMouseButtonUp(0)) {
            glow.SetActive(true);
        }
    }
}
