/*
 * Marks the target spot for one piece. When enabled it joins the shared selection and adds one to
 * its piece's SlotCount. It tints itself brighter while its piece is selected. While unfilled, its
 * piece is selected and the button is held, being close enough fills it: the slot leaves the
 * selection, lowers the piece's count and fades in the piece's sprite.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Puzzle
{
    using ELRENOR;
    using ELRENOR.Core;

    public class PuzzleSlot : PuzzlePart
    {
        [SerializeField]
        private Color selectedColor = new Color(1f, 1f, 1f, 1f);
        [SerializeField]
        private Color notSelectedColor = new Color(0.75f, 0.75f, 0.75f, 1);
        [SerializeField]
        private float colorDuration = 0.5f;
        /// <summary>
        /// This is compared with the squared xy distance, so 0.04 allows a gap of about 0.2 units.
        /// </summary>
        [SerializeField]
        private float toleranceDistance = 0.040000003f;

        [SerializeField]
        [FormerlySerializedAs("ingredient")]
        public PuzzlePiece puzzlePiece;

        bool filled;

        protected override void OnPuzzlePieceSelected(PuzzlePiece newPuzzlePiece)
        {
            // Color tween to the new image color
            if (newPuzzlePiece == puzzlePiece)
            {
                image.DOColor(selectedColor, colorDuration);
            }
            else
            {
                image.DOColor(notSelectedColor, colorDuration);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            puzzlePiece.SlotCount++;
        }

        public void Update()
        {
            if (filled)
                return;

            if (puzzlePiece == selectedPuzzlePiece)
            {
                if (Input.GetMouseButton(0))
                {
                    if (((Vector2)(puzzlePiece.transform.position - transform.position)).sqrMagnitude > toleranceDistance)
                        return;
                    Fill();
                }
            }
        }
        void Fill()
        {
            filled = true;
            // Unregistering stops later selections from recoloring the filled slot during its
            // fade.
            UnregisterFromSelection();
            puzzlePiece.SlotCount--;
            // Alpha starts at zero so the swapped sprite fades in from invisible.
            image.color = new Color(1, 1, 1, 0);
            image.sprite = puzzlePiece.image.sprite;
            image.DOFade(1, colorDuration);
        }
    }
}
