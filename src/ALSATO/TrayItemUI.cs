/*
 * Drives one tray slot's UI from inventory events. InitTrayItem binds a Slot, subscribes to the
 * add, remove, reserve and preview events, and parks the item above the tray, hidden and
 * unclickable. Every event for the bound slot redraws the image through UpdateProductImage, which
 * tints it by slot state. A click on a full slot raises the destroyed event, empties the slot and
 * plays a frame animation, while the clicked flag makes the removal handler ignore that slot.
 * MoveDown adds up offsets, so calls made during a slide extend the running coroutine instead of
 * starting another.
 */
using DemosInvasion;
using DG.Tweening;
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class TrayItemUI : ELRENORMono
	{
		public static float defaultHeightPos = 0f;
		
		[SerializeField]
		public Image productImage;

		[SerializeField]
		protected Button button = null;

		[Space(6f)]
		[SerializeField]
		protected Image removeImage = null;
		[SerializeField]
		protected Sprite[] removeSprites = null;

		protected Inventory.Slot mySlot = null;

		protected bool isInVisibleTray = false;
		protected Coroutine moveDownCoroutine = null;

		protected int moveDownElapsedTime = 0;
		protected float moveOffset = 0f;

		protected bool clicked = false;

		protected Color fullSlotColor;

		//Getters - Setters
		public int TrayItemIndex { get; set; }
		public Inventory.Slot InventorySlot { get { return mySlot; } }


		public void InitTrayItem(Inventory.Slot slot)
		{
			mySlot = slot;
			// Starts as the preview tint, so a full slot looks like a preview until
			// FlyingProductArrivedOnTray switches this to white.
			fullSlotColor = ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIPreviewColor;			
			clicked = false;

			// Listeners added under this context are all removed together by
			// UnregisterFromAllEvents in OnDisable.
			using (GameEventSystem.Context(this))
			{
				EventHolder events = GameEventSystem.Events;
				events.productRemovedFromInventory.AddListener(OnProductDeleted);				
				events.productRemovedFromInventoryWithAnimation.AddListener(OnProductDeleted);
				events.productAddedToInventory.AddListener(OnProductAdded);
				events.slotReservedInInventory.AddListener(OnSlotReserved);
				events.slotPreviewChanged.AddListener(OnSlotPreviewChanged);				
			}

			UpdateProductImage();
			productImage.preserveAspect = true;

			// A new item starts off the tray; SetIsInVisibleTray must be called before it shows or
			// takes clicks.
			RemoveFromVisibleTray();
		}

		private void OnDisable()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		public void SetIsInVisibleTray()
		{
			isInVisibleTray = true;
			
			SetVisible(true);
			SetInteractable(true);
		}

		public void SetIsNotInVisibleTray()
		{
			isInVisibleTray = false;
		}

		protected void SetVisible(bool visible)
		{
			productImage.enabled = visible;
		}

		protected void SetInteractable(bool interactable)
		{
			button.interactable = interactable;
		}

		protected void UpdateProductImage()
		{
			if (!mySlot.IsEmpty())
			{
				productImage.enabled = true;
				productImage.overrideSprite = mySlot.GetPreviewSprite();
			}
			else
			{
				productImage.enabled = false;
			}

			// Reserved is tested before full, so a slot reporting both gets the preview tint.
			if (mySlot.IsEmpty())
			{
				productImage.color = Color.clear;
			}
			else if (mySlot.IsReserved())
			{
				productImage.color = ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIPreviewColor;
			}
			else if (mySlot.IsFull())
			{
				productImage.color = fullSlotColor;
			}
		}

		protected void RemoveFromVisibleTray()
		{
			SetIsNotInVisibleTray();
			SetVisible(false);
			SetInteractable(false);

			MoveToTopOfTray();

			// Reset so the next product in this slot is drawn as a preview until it arrives.
			fullSlotColor = ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIPreviewColor;
	    }

		public void MoveToTopOfTray()
		{
			// Parks the item one row above the last slot: with an inventory size of 5, it sits
			// five item heights above firstSlotLocalPosition.
			transformCached.localPosition = TrayUI.firstSlotLocalPosition + TrayUI.trayItemUIactualHeight * Vector2.up * Hero.Instance.Inventory.GetSize();
		}

		public void FlyingProductArrivedOnTray()
		{
			fullSlotColor = Color.white;
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.itemArrivedOnTraySFX, ScriptableObjectSingleton<SoundParameters>.Instance.trayAMG);
			this.GetComponentInParent<TrayUI>().myAnimator.SetTrigger("Loot");

			UpdateProductImage();

			GameEventSystem.Events.productArrivedInInventory.Invoke(this);
		}

		private void OnProductDeleted(Inventory.Slot slot)
		{
			if (mySlot != slot)
				return;

			// During the click animation, removal events for this slot are ignored, so
			// OnClickCoroutine hides the item once its frames finish.
			if (clicked)
			{
				return;
			}

			UpdateProductImage();
			RemoveFromVisibleTray();
		}

		private void OnProductAdded(Inventory.Slot slot)
		{
			if (mySlot != slot)
				return;

			UpdateProductImage();
		}

		private void OnSlotReserved(Inventory.Slot slot)
		{
			if (mySlot != slot)
				return;

			UpdateProductImage();
		}

		private void OnSlotPreviewChanged(Inventory.Slot slot)
		{
			if (mySlot != slot)
				return;

			UpdateProductImage();
		}
		
		public void OnClick()
		{
			if (!mySlot.IsFull())
				return;

			clicked = true;

			GameEventSystem.Events.productDestroyedInInventory.Invoke(mySlot); //this must be before Empty() because some listener need the mySlot's Product reference to perform their operation
			mySlot.Empty(true);

			StartCoroutine(OnClickCoroutine());
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.removeItemFromTraySFX, ScriptableObjectSingleton<SoundParameters>.Instance.trayAMG);
		}

		protected IEnumerator OnClickCoroutine()
		{
			// Per-frame delay in seconds is the total removal time in ms divided by the frame
			// count: 400 ms over 8 sprites gives 0.05 s.
			WaitForSeconds waitForSeconds = new WaitForSeconds((float)ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIremoveDuration / (float)removeSprites.Length / 1000f);
			
			SetInteractable(false);
			
			removeImage.enabled = true;
			for (int i = 0; i < removeSprites.Length; i++)
			{
				removeImage.sprite = removeSprites[i];
				yield return waitForSeconds;
			}
			removeImage.enabled = false;

			clicked = false;

			// The slot was emptied at click time, so this hides the image and clears its tint.
			UpdateProductImage();

			RemoveFromVisibleTray();
		}

		public void MoveDown(bool withAnimation)
		{
			if (!isInVisibleTray)
				return;

			// Each call adds one item height, so two rows shifting below give a drop of twice the
			// height.
			moveOffset += TrayUI.trayItemUIactualHeight;

			if (moveDownCoroutine != null)
			{
				// Pushes the running loop's elapsed time below zero so the slide runs another full
				// duration. With a 200 ms duration and 150 ms elapsed, it becomes -50, and
				// Mathf.Max keeps the lerp progress at 0 until elapsed turns positive.
				moveDownElapsedTime -= ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration;
			}
			else
			{
				moveDownCoroutine = StartCoroutine(MoveDownCoroutine(withAnimation));
			}
		}

		protected IEnumerator MoveDownCoroutine(bool withAnimation)
		{
			WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
			Vector3 originalPos = transformCached.localPosition;
			Vector3 pos = originalPos;	

			// Elapsed time counts up from zero in milliseconds.
			moveDownElapsedTime = 0;
			SetInteractable(false);

			if (withAnimation)
			{
				// Waits for the removal animation of the item below before sliding.
				yield return new WaitForMilliseconds(ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIremoveDuration);
			}

			while (moveDownElapsedTime < ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration)
			{
				// Frame time is truncated to whole milliseconds.
				moveDownElapsedTime += (int)(Time.deltaTime * 1000f);
				pos.y = Mathf.Lerp(originalPos.y, originalPos.y - moveOffset, Mathf.Max(0f, moveDownElapsedTime) / ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration);
				transformCached.localPosition = pos;

				yield return waitForEndOfFrame;
			}

			// Snaps to the exact target, then clears the offset for the next move.
			pos.y = originalPos.y - moveOffset;
			transformCached.localPosition = pos;
			moveOffset = 0f;

			moveDownCoroutine = null;
			// Clicks come back only if the item is still in the visible tray.
			SetInteractable(isInVisibleTray);
		}

		public Inventory.Slot GetSlot()
		{
			return mySlot;
		}
	}
}
