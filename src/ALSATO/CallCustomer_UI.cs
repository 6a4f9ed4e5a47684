/*
 * Shows the call-next-customer button during customer levels, sliding and fading it between two
 * stored poses and raising the next-client event when clicked. At shift start it reads the level's
 * call permission and its waiting-room limit. Spawn and waiting-station events then keep a running
 * count, and the button folds while that count is above the limit. Clicks are throttled by a
 * level-time cooldown. The last spawned customer folds the button and drops its listeners, and
 * missions shift the whole panel aside and back.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using static ELRENOR.GameEventSystem;
using static ELRENOR.SFXSingletonPlayer;
using static ALSATO.LevelScheduling.LevelScheduler;

namespace ALSATO
{
	class CallCustomer_UI : ELRENORMono
	{
		[SerializeField] private Button callButton;
		[SerializeField] private Image customerImage;

		/// <summary>
		/// These context-menu actions copy the button's current local position into the folded or
		/// unfolded pose, so each pose is set by placing the button in the editor first.
		/// </summary>
		[SerializeField, ContextMenuItem(nameof(SetFoldedPosition), nameof(SetFoldedPosition))]
		private Vector3 foldedPosition;

		[SerializeField, ContextMenuItem(nameof(SetUnfoldedPosition), nameof(SetUnfoldedPosition))]
		private Vector3 unfoldedPosition;

		[SerializeField] private bool folded = false;

		[SerializeField] private float foldDuration = 0.5f;
		[SerializeField] private int cooldown = 750;

		[SerializeField] private Vector3 missionDeltaPos = new Vector3(2, 0, 0);

		private int maxCustomerInWaitingRoom;
		private int nextCallTime;
		private int currentWaitingCustomerCount;
		private bool canCallNextCustomer;

		private ALSATOGenericButton gbutton;
		
		/// <summary>
		/// Reapplies the serialized flag through the property, so an edit in the inspector snaps
		/// the button and the image alpha to the matching pose with no tween.
		/// </summary>
		void OnValidate()
		{
			Folded = folded;
		}

		public void SetFoldedPosition()
		{
			foldedPosition = callButton.transform.localPosition;
		}

		public void SetUnfoldedPosition()
		{
			unfoldedPosition = callButton.transform.localPosition;
		}

		/// <summary>
		/// In play mode, setting the value tweens the button's local position and the customer
		/// image alpha over foldDuration, and blocks clicks while folded. In edit mode the same
		/// pose is applied at once.
		/// </summary>
		public bool Folded
		{
			get => folded;
			set
			{
				folded = value;
				Vector3 targetPosition;
				float targetAlpha;
				if (folded)
				{
					targetPosition = foldedPosition;
					targetAlpha = 0;
				}
				else
				{
					targetPosition = unfoldedPosition;
					targetAlpha = 1;
				}

				if (Application.isPlaying)
				{
					callButton.transform.DOLocalMove(targetPosition, foldDuration);
					customerImage.DOFade(targetAlpha, foldDuration);
					if (gbutton)
						gbutton.enabled = !folded;
					callButton.interactable = !folded;
				}
				else
				{
					callButton.transform.localPosition = targetPosition;
					customerImage.color = new Color(1, 1, 1, targetAlpha);
				}
			}
		}

		public Button CallButton => callButton;

		private bool missionFoldedState;

		/// <summary>
		/// basePosition is captured here, before any mission tween runs, so missionFinished returns
		/// the panel to where it stood on enable.
		/// </summary>
		void OnEnable()
		{
			basePosition = transform.localPosition;
			gbutton = callButton.GetComponent<ALSATOGenericButton>();
			using (var events = Context(this))
			{
				events.startOfShift.AddListener(level => OnShiftStart(level));
				events.customerLeftWaitingStation.AddListener(c => OnStationCountChange(-1));
				events.customerSpawned.AddListener(c => OnStationCountChange(+1));
				events.lastCustomerSpawned.AddListener(OnLastCustomerSpawned);
				// SetUpdate(true) runs these tweens independently of Time.timeScale, so the panel
				// still moves while the game is paused or slowed.
				events.missionStarted.AddListener(arg0 =>
				{
					transform.DOLocalMove(basePosition + missionDeltaPos, foldDuration).SetUpdate(true);
				});
				events.missionFinished.AddListener(arg0 =>
				{
					transform.DOLocalMove(basePosition, foldDuration).SetUpdate(true);
				});
			}

			// Zero lets the first click of a shift pass the cooldown check whenever LevelTime is
			// zero or more.
			nextCallTime = 0;
		}

		/// <summary>
		/// Folds the button and removes every listener, so later departures from the waiting
		/// station can no longer unfold it.
		/// </summary>
		void OnLastCustomerSpawned()
		{
			Folded = true;
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		void OnDisable()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		private Vector3 basePosition;

		/// <summary>
		/// The button folds only when the count is strictly above the limit. With a limit of 3, the
		/// fourth waiting customer folds it, and the next departure back to 3 unfolds it.
		/// </summary>
		void OnStationCountChange(int count)
		{
			currentWaitingCustomerCount += count;
			Debug.Log(currentWaitingCustomerCount + "/" + maxCustomerInWaitingRoom + " waiting customers");
			bool waitingCountAboveLimit = currentWaitingCustomerCount > maxCustomerInWaitingRoom;
			if (waitingCountAboveLimit != Folded)
			{
				Debug.Log("Change state to " + waitingCountAboveLimit);
				Folded = waitingCountAboveLimit;
			}
		}

		/// <summary>
		/// If the level allows calling, the click handler is subscribed and the button unfolds.
		/// Otherwise the button is hidden and this component disables itself, and OnDisable then
		/// drops its listeners.
		/// </summary>
		void OnShiftStart(Level level)
		{
			var customerLevel = level as CustomerLevel;
			canCallNextCustomer = customerLevel.CanCallNextCustomer;
			maxCustomerInWaitingRoom = customerLevel.cantCallIfCustomerCountIsGreater;
			
			callButton.gameObject.SetActive(canCallNextCustomer);
			if (canCallNextCustomer)
			{
				callButton.onClick.AddListener(OnCallClientClicked);
				Folded = false;
			}
			else
			{
				enabled = false;
			}
		}

		/// <summary>
		/// With cooldown 750, a click at LevelTime 1000 sets nextCallTime to 1750. Clicks before
		/// 1750 return without raising the event or playing the sound.
		/// </summary>
		void OnCallClientClicked()
		{
			if (LevelTime < nextCallTime)
				return;
			nextCallTime = LevelTime + cooldown;
			Events.nextClientCalled.Invoke();
			StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.callClientSFX,
				ScriptableObjectSingleton<SoundParameters>.Instance.scoreAMG);
		}

		[CheatFunction(CheatCategory.InGame, false)]
		private static void CallNextClientCheat()
		{
			var inst = FindObjectOfType<CallCustomer_UI>();
			if (LevelTime < inst.nextCallTime)
				return;
			inst.nextCallTime = LevelTime + inst.cooldown;
			Events.nextClientCalled.Invoke();
		}
	}
}
