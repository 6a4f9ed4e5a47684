/*
 * Handles a draggable puzzle piece. A pointer press selects it, and Update then makes it follow
 * the mouse while the button is held. SlotCount tracks how many of its slots are still unfilled:
 * each PuzzleSlot adds one when enabled and removes one when filled. Each drop in the count fires
 * OnFill. Reaching zero finishes the piece, which makes it unclickable, returns it to its start
 * position, clears the selection and fires OnFinished. GoBack tweens an unplaced piece back to
 * where it was first picked up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Puzzle
{
    using DG.Tweening;
    using ELRENOR;

    public class PuzzlePiece : PuzzlePart, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float returnSpeed = 500f;
        [SerializeField] private bool snapToFinger;

        public UnityEvent OnFinished, OnFill, OnSelect, OnRelease, OnDeselect;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Only sprite pixels with alpha of at least 0.05 register pointer hits, so transparent
            // areas of the piece ignore clicks.
            GetComponent<Image>().alphaHitTestMinimumThreshold = 0.05f;
        }

        int slotCount;

        public int SlotCount
        {
            get => slotCount;
            set
            {
                // A lower value means a slot was filled. For example, two enabled slots give 2,
                // the first fill gives 1 and fires OnFill, and the second gives 0, fires OnFill
                // and then finishes.
                bool fillIncreased = value < slotCount;
                slotCount = value;

                // If the object containing the puzzle part is disabled
                if (!this.gameObject.activeSelf)
                {
                    // Enable it again if the part was added back to it
                    if (slotCount > 0)
                    {
                        this.gameObject.SetActive(true);
                    }
                }

                // Fill increased
                if (fillIncreased)
                {
                    OnFill.Invoke();
                }
                if (slotCount == 0)
                {
                    Finished();
                }
            }
        }

        void Finished()
        {
            image.raycastTarget = false;
            // The start position is set only once the piece has been selected; otherwise the piece
            // stays where it is.
            if (startPosition != null)
            {
                transform.position = startPosition.Value;
            }
            // Selecting null deselects this piece, since it is still the stored selection, and
            // sets every slot to its unselected color.
            SelectPuzzlePiece(null);
            OnFinished.Invoke();
        }

        protected override void OnPuzzlePieceSelected(PuzzlePiece newPuzzlePiece)
        {
            // A piece counts as newly selected only when it was not already the stored selection.
            // The start position is recorded on the first selection only, so GoBack always returns
            // to the original spot.
            if (newPuzzlePiece == this)
            {
                if (selectedPuzzlePiece != this)
                {
                    if (startPosition == null)
                    {
                        startPosition = transform.position;
                    }
                    OnSelect.Invoke();
                }
            }
            else if (selectedPuzzlePiece == this)
            {
                OnDeselect.Invoke();
            }
        }

        public void GoBack()
        {
            if (startPosition == null)
                return;

            // The tween length is distance divided by returnSpeed; 250 units at 500 takes 0.5 s.
            // The move is skipped when the piece is within 0.1 units or a tween is already
            // running.
            float distance = Vector2.Distance(transform.position.FromXY(), startPosition.Value.FromXY());

            if (doMove == null && distance > 0.1f)
            {
                doMove = transform.DOMove(startPosition.Value, distance / returnSpeed);
                Debug.Log("Moving " + name + " from " + transform.position + " to " + startPosition, this);
                doMove.OnComplete(OnMoveCompleted);
            }
        }
        void OnMoveCompleted()
        {
            Debug.Log("Moving " + name + " Done " + transform.position, this);
            // Clearing the tween allows presses and GoBack again.
            doMove = null;
        }

        Tweener doMove;
        Vector3 fingerOffset;
        Vector3? startPosition;

        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses are ignored while the piece is tweening back.
            if (doMove == null)
            {
                var r = Camera.main.ScreenPointToRay(Input.mousePosition + fingerOffset);
                // Stores the xy gap between the pointer ray's origin and the piece so it keeps its
                // grab point. snapToFinger sets the gap to zero so the piece centers on the
                // pointer.
                fingerOffset = snapToFinger ? Vector2.zero : (Vector2)(r.origin - transform.position);
                SelectPuzzlePiece(this);
            }
        }
        void Update()
        {
            // Releasing the pointer does not clear the selection. The piece stays selected until
            // another selection or Finished, and it only moves while the button is down.
            if (selectedPuzzlePiece == this)
            {
                if (Input.GetMouseButton(0))
                {
                    var r = Camera.main.ScreenPointToRay(Input.mousePosition);
                    transform.position = new Vector3(r.origin.x, r.origin.y, transform.position.z) - fingerOffset;
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Debug.Log("Release " + name + " " + transform.position);
            OnRelease.Invoke();
        }

        private void EnableAnimator(bool value)
        {
            var animator = GetComponent<Animator>();
            if (animator)
            {
                animator.enabled = value;
            }
        }
    }
}
