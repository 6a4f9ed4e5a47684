/*
 * Lets the player drag a ground piece around a disc of radius 6 centred on the world origin. Init
 * links the window's shape and footprint and places the piece at a random spot 2 to 6 units out;
 * drag handlers do nothing until Init has run. While goodMatch is set, the shape turns green
 * whenever it lies within toleranceDistance of the footprint. Releasing while green completes the
 * game once, tweens the piece to the origin and then calls OnGameFinished(false). CheckPosition
 * runs the same test without a drag and ends the game at once if the shape is already in place.
 */
using DG.Tweening;
using ALSATO.MiniGames.Footprint;
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;

public class Footprint_Ground : MonoBehaviour, EventSystems.IDragHandler, EventSystems.IEndDragHandler,
    EventSystems.IBeginDragHandler
{
    Vector2 offset;
    Image shape;
    Transform footprint;

    [SerializeField]
    float toleranceDistance;

    FootprintMinigameWindow context;
    bool wellPlaced;
    bool success;

    [HideInInspector]
    public bool goodMatch;

    bool hasInit;

    public void Init(FootprintMinigameWindow game)
    {
        context = game;
        shape = context.shape;
        footprint = context.footprint.transform;
        RandomPosition();

        hasInit = true;
    }

    void RandomPosition()
    {
        transform.position = new Vector3(Random.Range(-6f, 6f), Random.Range(-6f, 6f), 0);
        // Clamping pulls a corner roll back inside the disc; for example (5, 5), of length 7.07,
        // becomes a point of length 6 in the same direction.
        transform.position = Vector3.ClampMagnitude(transform.position, 6f);
        // Rerolls until the piece starts at least 2 units from the origin.
        while (transform.position.magnitude < 2f)
        {
            transform.position = new Vector3(Random.Range(-6f, 6f), Random.Range(-6f, 6f), 0);
            transform.position = Vector3.ClampMagnitude(transform.position, 6f);
        }
    }


    public void OnBeginDrag(EventSystems.PointerEventData eventData)
    {
        if (success || !hasInit)
        {
            return;
        }
        // Keeps the grab point under the pointer instead of jumping the piece's centre to it.
        offset = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2) transform.position;
    }

    public void OnDrag(EventSystems.PointerEventData eventData)
    {
        if (success || !hasInit)
        {
            return;
        }
        transform.position = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition) - offset;
        transform.position = Vector3.ClampMagnitude(transform.position, 6f);

        // At the rim the offset is reset, so the piece moves inward as soon as the pointer does.
        // Example: pointer 8 units out, piece clamped at 6, offset becomes 2, and a pointer at 7
        // then puts the piece at 5.
        if (transform.position.magnitude > 5.9f)
        {
            offset = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2) transform.position;
        }

        if (!goodMatch)
        {
            shape.color = Color.white;
            return;
        }

        // Compares the window's shape with the footprint, not this piece's own position.
        float distance = Vector2.Distance(shape.transform.position, footprint.position);

        if (distance < toleranceDistance)
        {
            if (!wellPlaced)
            {
                wellPlaced = true;
                shape.color = Color.green;
            }
        }
        else
        {
            if (wellPlaced)
            {
                wellPlaced = false;
                shape.color = Color.white;
            }
        }
    }

    public void OnEndDrag(EventSystems.PointerEventData eventData)
    {
        // The success flag makes completion happen only once, even if CheckPosition and a drag end
        // both arrive.
        if (wellPlaced && !success)
        {
            context.OnGameCompleted();
            success = true;
            transform.DOMove(Vector3.zero, .1f).OnComplete(() => { context.OnGameFinished(false); });
        }
    }

    public void CheckPosition()
    {
        if (!hasInit)
        {
            return;
        }

        if (!goodMatch)
        {
            shape.color = Color.white;
            return;
        }

        float distance = Vector2.Distance(shape.transform.position, footprint.position);

        if (distance < toleranceDistance)
        {
            if (!wellPlaced)
            {
                wellPlaced = true;
                shape.color = Color.green;
            }

            // Passes null because OnEndDrag never reads its event data.
            OnEndDrag(null);
        }
    }
}
