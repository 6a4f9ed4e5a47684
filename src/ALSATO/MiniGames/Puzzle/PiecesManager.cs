/*
 * Lays out the active PuzzlePiece children of this layout group in a grid of columnsCount columns,
 * tallest pieces first. Both the horizontal and vertical layout passes run the same SetLayout. In
 * play mode the component disables itself after laying out, so pieces are placed once and can then
 * be dragged freely.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Puzzle
{
    using ELRENOR.Core;

    public class PiecesManager : LayoutGroup
    {
        [SerializeField] private int columnsCount = 2;

        static Rect GetRect(PuzzlePiece p)
        {
            return p.GetComponent<RectTransform>().rect;
        }

        private void SetLayout()
        {
            // With zero columns nothing is placed.
            if (columnsCount == 0)
            {
                return;
            }
            var r = GetComponent<RectTransform>().rect;
            var pieces = GetComponentsInChildren<PuzzlePiece>(false).ToList();
            if (pieces.Count == 0)
            {
                return;
            }
            // Sorts by height, tallest first. The difference is cast to int, so pieces less than
            // one unit apart in height compare as equal.
            pieces.Sort((p1, p2) =>
            {
                var r1 = GetRect(p1);
                var r2 = GetRect(p2);
                float height = r1.height;
                return (int)(r2.height - height);
            });

            // Dividing by one more than the column count leaves margins. For example, a width of
            // 300 with 2 columns gives a column width of 100, with columns at min.x + 100 and
            // min.x + 200.
            float columnWidth = r.width / (columnsCount + 1);
            float lineHeight = 0;

            var pieceRect = GetRect(pieces[0]);
            float x = r.min.x + columnWidth;
            // The first row starts half the tallest piece's height below the top edge.
            float y = r.max.y - pieceRect.height / 2;
            Vector2 pos = new Vector2(x, y);
            int pieceIdx = 0;

            for (int i = 0; i < pieces.Count; i++)
            {
                pieceRect = GetRect(pieces[i]);
                if (lineHeight < pieceRect.height)
                {
                    lineHeight = pieceRect.height;
                }
                pieces[i].transform.localPosition = pos;

                ++pieceIdx;
                // After a row is full, the next row drops by the tallest height in that row and x
                // returns to the first column.
                if (pieceIdx == columnsCount)
                {
                    pieceIdx = 0;
                    pos.x = x;
                    pos.y -= lineHeight;
                    lineHeight = 0;
                }
                else
                {
                    pos.x += columnWidth;
                }
            }
            if (Application.isPlaying)
            {
                enabled = false;
            }
        }

        public override void CalculateLayoutInputVertical()
        {
            // nothing to do
        }
        public override void SetLayoutHorizontal()
        {
            SetLayout();
        }
        public override void SetLayoutVertical()
        {
            SetLayout();
        }
    }
}
