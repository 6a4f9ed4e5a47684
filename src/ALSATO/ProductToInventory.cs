/*
 * Flies a product sprite from its spawn point to a tray slot, then tells that slot it has arrived
 * and destroys itself. InitWithSprite starts the flight: it stores the tray target, registers for
 * level clearing so a product still in flight is destroyed, and hands the mover a destination
 * callback instead of a fixed point.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
	public class ProductToInventory : ELRENORMono
	{
		[SerializeField] private Image productImage = null;

		private Vector3 initialPosition;

		private TrayItemUI trayItem;
		private RectTransform trayItemRectTransform;

		public void InitWithSprite(Sprite aSprite, TrayItemUI aTrayItem)
		{
			trayItem = aTrayItem;

			trayItemRectTransform = trayItem.GetComponent<RectTransform>();
			productImage.sprite = aSprite;
			productImage.preserveAspect = true;
			initialPosition = transformCached.position;
			initialPosition.z = 0;
			GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);

			AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(transformCached,
				initialPosition,
				CalculateDestination,
				ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration,
				1f,
				OnArrived);
		}

		void OnDisable()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		void OnClearLevel()
		{
			Destroy(gameObject);
		}

		Vector3 CalculateDestination()
		{
			// Takes the tray slot's center as computed by this extension and zeroes z, so the end
			// point lies in the same plane as initialPosition.
			Vector3 destination = trayItemRectTransform.GetCenterFromScreenUIOverlayToScreenCoordinates();
			destination.z = 0;
			return destination;
		}

		public void SetSprite(Sprite sprite)
		{
			productImage.sprite = sprite;
		}

		void OnArrived()
		{
			trayItem.FlyingProductArrivedOnTray();
			Destroy(gameObject);
		}
	}
}
