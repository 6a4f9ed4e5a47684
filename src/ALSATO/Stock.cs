/*
 * A stock counter that shows a number and a filled or empty sprite, with a short punch-scale each
 * time the quantity is set.
 */
namespace ALSATO
{
	using DG.Tweening;
	using ELRENOR;
	using TMPro;
	using UnityEngine;

	public class Stock : ELRENORMono
	{
		#region Public Methods

		public void SetQuantity(int count)
		{
			// A count of 0 or less shows an empty text, while the sprite turns empty only at
			// exactly 0.
			countText.text = count > 0 ? count.ToString() : "";
			spriteRenderer.sprite = count != 0 ? spriteForFilled : spriteForEmpty;
			// Shrinks by 0.2 on each axis and springs back over 0.1 s as feedback for the change.
			transformCached.DOPunchScale(Vector3.one * -0.2f, 0.1f);
		}

		public void SetSortingOrder(int value)
		{
			spriteRenderer.sortingOrder = value;
			// The text sorts one above the sprite so the number draws on top of it.
			countText.sortingOrder = value + 1;
		}

		#endregion
		#region Protected Members

		[SerializeField]
		TextMeshPro countText = null;

		[SerializeField]
		SpriteRenderer spriteRenderer = null;

		[Space]
		[SerializeField]
		Sprite spriteForFilled = null;

		[SerializeField]
		Sprite spriteForEmpty = null;

		#endregion
		#region Private Members
		#endregion
	}
}
