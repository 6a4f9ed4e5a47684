/*
 * Lets the player drag this object sideways between two marker transforms while keeping the grab
 * offset from the start of the drag. Each drag is passed on to the linked wave, which judges the
 * alignment, and dragging stops once the wave reports success.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using ELRENOR;

public class ListeningSkills_Draggable : ELRENORMono, IDragHandler, IBeginDragHandler 
{
    [HideInInspector]
    public ListeningSkills_Wave wave;

	public Transform minPosition;
	public Transform maxPosition;

    private float offset;
    private Camera mainCamera;

    private void Awake() {
        mainCamera = Camera.main;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Stores the gap between the pointer and the object along x, so the object doesn't jump
        // under the pointer when the drag starts.
        offset = mainCamera.ScreenToWorldPoint(Input.mousePosition).x - transform.position.x;
        GameEventSystem.Events.miniGameTutorialInput.Invoke();
    }

	public void OnDrag(PointerEventData eventData)
	{
        if (wave.success)
            return;

        transformCached.DOMoveX(Mathf.Clamp(mainCamera.ScreenToWorldPoint(Input.mousePosition).x - offset, minPosition.position.x, maxPosition.position.x), 0.1f);
        wave.OnDrag();
	}

    public void RandomizePosition() {
        transformCached.position = new Vector3(Random.Range(minPosition.position.x, maxPosition.position.x), transform.position.y);

        // Rerolls x until the wave's target marker is at least 1 unit from the main wave; the wave
        // must already be assigned before this is called.
        while (wave.TooCloseFromEnd()) {
            transformCached.position = new Vector3(Random.Range(minPosition.position.x, maxPosition.position.x), transform.position.y);
        }
    }
}
