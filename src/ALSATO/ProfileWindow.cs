/*
 * Popup that lists the profile slots. On Awake it initializes the first ProfileButton in the
 * container as slot 0 and clones it for the remaining slots. The order is rebuilt after every
 * selection or deletion: slots with profiles first, each group in index order. Closing the window
 * invokes onDone.
 */
namespace ALSATO {
	using ELRENOR;
	using UnityEngine;
	using UnityEngine.Events;
	using System.Collections.Generic;

	public class ProfileWindow : PopupBaseWindow {
		[SerializeField]
		private int profilesCount = 5;

		[SerializeField]
		private Transform profilesContainers;

		public UnityEvent onDone;

		private List<ProfileButton> buttons;

		protected override void Awake()
		{
			base.Awake();
			ReadProfiles();
			using (GameEventSystem.GameEventContext cx = GameEventSystem.Context(this))
			{
				cx.onProfileDeleted.AddListener(OnProfileDeleted);
				cx.onProfileSelected.AddListener(OnProfileSelected);
			}
		}

		public override void OnClosed()
		{
			base.OnClosed();
			onDone.Invoke();
		}

		private void OnProfileSelected(int selectedIndex)
		{
			SortProfiles(selectedIndex);
		}

		protected override void OnDestroy()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
			base.OnDestroy();
		}

		private void OnProfileDeleted(int deletedIndex)
		{
			// Deleting the current profile moves the selection to the first slot with a nonempty
			// name. If no slot has one, the index stays as it was.
			if(deletedIndex == PlayerData.CurrentProfileIndex)
			{
				for(int i = 0; i < profilesCount; i++)
				{
					if(!string.IsNullOrEmpty(PlayerData.GetProfileName(i)))
					{
						PlayerData.CurrentProfileIndex = i;
						break;
					}
				}
			}
			SortProfiles(PlayerData.CurrentProfileIndex);
		}

		private void ReadProfiles()
		{
			buttons = new List<ProfileButton>(profilesCount);
			// The container's first child must already carry a ProfileButton, because it is the
			// template for every clone.
			var firstProfileButton = profilesContainers.GetChild(0).GetComponent<ProfileButton>();
			firstProfileButton.Init(0);
			buttons.Add(firstProfileButton);
			for(int i = 1; i < profilesCount; i++)
			{
				ProfileButton profileButton = Instantiate(firstProfileButton, profilesContainers);
				profileButton.Init(i);
				buttons.Add(profileButton);
			}
			SortProfiles(PlayerData.CurrentProfileIndex);
		}
		
		private void SortProfiles(int currentProfile)
		{
			// For example, with profiles in slots 2 and 4 of five, the order becomes 2, 4, 0, 1,
			// 3.
			buttons.Sort((b0, b1) =>
			{
				if(b0 == b1)
				{
					return 0;
				}
				if(b0.HasProfile != b1.HasProfile)
				{
					return b0.HasProfile ? -1 : 1;
				}
				return b0.ProfileIndex - b1.ProfileIndex;
			});
			// Sibling indexes follow the sorted list, so the layout shows the same order.
			for(int i = buttons.Count; --i >= 0;)
			{
				buttons[i].transform.SetSiblingIndex(i);
			}
		}

		/// <summary>
		/// Cheat entry that opens the profile window.
		/// </summary>
		[CheatFunction(CheatCategory.Data)]
		private static void SelectProfile()
		{
			PopupManager.PopWindow<ProfileWindow>(PopupManager.popupList.profileWindow);
		}
	}
}
