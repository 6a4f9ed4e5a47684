/*
 * Rotates the pick's mask around its pivot to follow the pointer. It keeps the angle that was
 * measured between the mask's right axis and the pointer when the drag began, so the pick doesn't
 * snap. The ghost pick copies each rotation. The sign is hidden during a drag and shown again on
 * release, unless the pick has succeeded.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LockPicking_Pick : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public RectTransform mask;
    public RectTransform ghostPick;
    [SerializeField]
    private GameObject sign;

    private bool _success;
    [HideInInspector]
    public bool success {get { return _success; } set { _success = value; sign.SetActive(false); }}

    private Vector2 initialDirection;
    private float angleOffset;

    public void OnBeginDrag(PointerEventData eventData) {
        if (success) return;

        sign.SetActive(false);

        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        initialDirection = new Vector2(v.x, v.y) - new Vector2(mask.transform.position.x, mask.transform.position.y);

        angleOffset = Vector2.SignedAngle(mask.right, initialDirection);
        Debug.Log(angleOffset);
    }

    public void OnDrag(PointerEventData eventData){

        if (success) return;

        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        mask.right = new Vector3(v.x, v.y, 0) - new Vector3(mask.transform.position.x, mask.transform.position.y, 0);

        mask.rotation = Quaternion.Euler(0, 0, mask.eulerAngles.z < 0 ? mask.eulerAngles.z + 360 : mask.eulerAngles.z);
        // Subtracting the start offset keeps the pick at the same angle to the pointer that it had
        // when grabbed.
        mask.rotation = Quaternion.Euler(0, 0, mask.eulerAngles.z - angleOffset);
        ghostPick.rotation = mask.rotation;
    }

    public void OnEndDrag(PointerEventData eventData) {

        if (success) return;

        sign.SetActive(true);
    }
}
