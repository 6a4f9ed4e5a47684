/*
 * Lets the player drag a tile onto slots, snapping it to nearby free ones and locking it in place
 * when the slot is right. Init pairs the tile with the slot whose correctTile matches the tile's
 * displayed sprite, so it must run after OnEnable has fetched the Image. OnDrag snaps to, or
 * releases, a free slot and records whether that snap is correct. OnEndDrag then settles the move.
 * A correct drop marks the slot taken and reports success to the window. Any other drop sends the
 * tile back to its parent, flashing red and reporting an error if it sat in a wrong slot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EventSystems = UnityEngine.EventSystems;
using ALSATO;
using ALSATO.MiniGames.Chromatography;
using ELRENOR;

public class Chromatography_Tile : MonoBehaviour, EventSystems.IDragHandler, EventSystems.IEndDragHandler,
    EventSystems.IBeginDragHandler
{
    /// <summary>
    /// Parent captured at enable time; a failed drop tweens back to its position.
    /// </summary>
    Transform origin;

    [HideInInspector]
    public Image image;

    [HideInInspector]
    public Animator animator;

    [HideInInspector]
    public ALSATOGenericButton alsatoButton;

    ChromatographyMinigameWindow context;
    Chromatography_Slot[] slots;
    Chromatography_Slot correctSlot;
    Chromatography_Slot currentSlot;
    /// <summary>
    /// correct and incorrect describe the current snap only; success permanently locks the tile
    /// after a correct drop.
    /// </summary>
    bool correct, incorrect, success;

    [SerializeField]
    GameObject checkMark;

    /// <summary>
    /// True while the tile sits snapped in a slot, so it does not snap again each frame it stays
    /// within range.
    /// </summary>
    bool snapped;

    void OnEnable()
    {
        origin = transform.parent;
        image = GetComponent<Image>();
        animator = GetComponent<Animator>();
        alsatoButton = GetComponent<ALSATOGenericButton>();
    }

    public void Init(ChromatographyMinigameWindow _context)
    {
        context = _context;
        slots = context.tileSlots;
        foreach (Chromatography_Slot slot in slots)
        {
            // The first slot with a matching overrideSprite wins; if none matches, correctSlot
            // stays null and every snap counts as incorrect.
            if (slot.correctTile == image.overrideSprite)
            {
                correctSlot = slot;
                return;
            }
        }
    }

    public void OnDrag(EventSystems.PointerEventData eventData)
    {
        if (success || context.success)
        {
            return;
        }

        // Reads the pointer from Input.mousePosition rather than eventData; the distance check
        // below compares only x and y.
        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        foreach (Chromatography_Slot slot in slots)
        {
            // Taken slots are skipped entirely, so a tile cannot snap to or be released by a slot
            // another tile has locked.
            if (!slot.taken)
            {
                float distance = Vector2.Distance(worldPoint, slot.transform.position);

                if (distance < 0.6f)
                {
                    // Snaps only when not already snapped and the tile holds no slot or this is
                    // its own slot. Example: pointer 0.4 units from free slot B with no held slot,
                    // so the tile tweens onto B in 0.1 s and B becomes currentSlot.
                    if (!snapped && (!currentSlot || (currentSlot && slot == currentSlot)))
                    {
                        snapped = true;
                        currentSlot = slot;
                        transform.DOMove(slot.transform.position, .1f);

                        if (correctSlot)
                        {
                            if (slot == correctSlot)
                            {
                                correct = true;
                            }
                            else
                            {
                                incorrect = true;
                            }
                        }
                        else
                        {
                            incorrect = true;
                        }
                    }
                }
                else
                {
                    if (snapped)
                    {
                        snapped = false;
                    }

                    // Any free slot out of range releases the tile when it is the held slot or no
                    // slot is held; the tile then follows the pointer and the snap result is
                    // cleared.
                    if (!currentSlot || (currentSlot && slot == currentSlot))
                    {
                        transform.DOMove(new Vector3(worldPoint.x, worldPoint.y, 0), 0.1f);
                        incorrect = false;
                        correct = false;
                        currentSlot = null;
                    }
                }
            }
        }
    }

    public void OnEndDrag(EventSystems.PointerEventData eventData)
    {
        // Only this tile's own success is checked here, unlike OnDrag, which also checks the
        // window's.
        if (success)
        {
            return;
        }

        if (!correct)
        {
            transform.DOMove(origin.position, .2f);

            if (currentSlot)
            {
                currentSlot = null;
            }

            if (incorrect)
            {
                // Flashes red, white, red, white in 0.1 s steps, about 0.4 s in all.
                image.DOColor(Color.red, .1f).OnComplete(() =>
                {
                    image.DOColor(Color.white, .1f).OnComplete(() =>
                    {
                        image.DOColor(Color.red, .1f).OnComplete(() =>
                        {
                            image.DOColor(Color.white, .1f);
                        });
                    });
                });
                // Reports one error per wrong release; clearing incorrect stops a later release
                // that never snapped from reporting again.
                context.OnGameIncorrect();
                incorrect = false;
            }
        }
        else
        {
            // Turns off the tile's ALSATOGenericButton component once it is placed.
            GetComponent<ALSATOGenericButton>().enabled = false;
            success = true;
            checkMark.SetActive(true);

            transform.DOMove(correctSlot.transform.position, .25f);
            // Marking the slot taken makes every tile's OnDrag ignore it from now on.
            correctSlot.taken = true;
            context.OnSuccess(transform);
        }
    }

    public void OnBeginDrag(EventSystems.PointerEventData eventData)
    {
        // Moving the parent to the end of its sibling list draws this tile above its siblings
        // while dragged.
        transform.parent.SetAsLastSibling();
        ELRENOR.GameEventSystem.Events.miniGameTutorialInput.Invoke();
    }
}
