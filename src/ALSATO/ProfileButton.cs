/*
 * Represents one slot in the profile list, showing either the profile at its index or a create-new
 * state when the slot is empty. Create, rename, delete and select all run through popup dialogs.
 * Init sets the index and refreshes the visuals, and the profile-selected and profile-deleted
 * events keep each slot's indicator, background and buttons in step. One stored input dialog per
 * slot blocks a second name dialog from opening, and name checks use a static count of enabled
 * slots.
 */
namespace ALSATO
{
	using ELRENOR;
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using System;

	internal class ProfileButton : ELRENORMono
	{
		[SerializeField]
		private Button editButton;

		[SerializeField]
		private Button deleteButton;

		[SerializeField]
		private Button selectButton;

		[SerializeField]
		private TextMeshProUGUI profileNameText;

		[SerializeField]
		private TextMeshProUGUI createNewText;

		[SerializeField]
		private GameObject currentProfileIndicator;

		[Space]
		[SerializeField]
		private Image profileBackground;

		[SerializeField]
		private Sprite selectedSprite;

		[SerializeField]
		private Sprite unselectedSprite;

		[SerializeField]
		private Sprite emptySprite;

		[Space]
		[SerializeField]
		private Color selectedColor;

		[SerializeField]
		private Color unselectedColor;

		/// <summary>
		/// Passed with the validity flag to SetButtonsInteractable each time the typed name
		/// changes.
		/// </summary>
		[SerializeField]
		private int cancelButtonIndex = 1;

		[SerializeField]
		private Color validColor = Color.white;

		[SerializeField]
		private Color invalidColor = Color.red;

		[LocalizedText]
		[SerializeField]
		private string deletePlayerTitle = "GUI_ProfileMenu_DeleteName";

		[LocalizedText]
		[SerializeField]
		private string deleteMessage = "GUI_ProfileMenu_Sure";

		[LocalizedText]
		[SerializeField]
		private string createTitle = "GUI_ProfileMenu_CreateNewProfile";

		[LocalizedText]
		[SerializeField]
		private string renameTitle = "GUI_ProfileMenu_Rename";

		[LocalizedText]
		[SerializeField]
		private string enterName = "GUI_ProfileMenu_EnterName";

		public int ProfileIndex => myProfileIndex;

		private int myProfileIndex;

		private bool editable;

		private TMPInputDialog nameProfileDialog;

		/// <summary>
		/// Shared by all slots. OnEnable and OnDisable keep it equal to the number of enabled
		/// ProfileButtons, and every name check receives it.
		/// </summary>
		private static int buttonCount;

		private void Awake()
		{
			editButton.onClick.AddListener(EditProfile);
			deleteButton.onClick.AddListener(DeleteProfile);
			selectButton.onClick.AddListener(OnSelect);
			using (GameEventSystem.GameEventContext cx = GameEventSystem.Context(this))
			{
				cx.onProfileSelected.AddListener(OnProfileSelected);
				cx.onProfileDeleted.AddListener(OnProfileDeleted);
			}
		}

		private void OnProfileDeleted(int deletedIndex)
		{
			// When this slot's own profile is removed, Init refreshes its name text and buttons as
			// an empty slot. Other slots only refresh their buttons, since the new profile count
			// can hide the delete button.
			if(deletedIndex == myProfileIndex)
			{
				Init(myProfileIndex);
				return;
			}
			SetButtons();
		}

		private void OnProfileSelected(int selectedIndex)
		{
			currentProfileIndicator.SetActive(myProfileIndex == selectedIndex);
			SetButtons();
			if(HasProfile)
			{
				// Empty slots keep the empty sprite that SetButtons assigned.
				profileBackground.sprite = myProfileIndex == selectedIndex ? selectedSprite : unselectedSprite;
			}
		}

		private void OnDestroy()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		public void OnSelect()
		{
			// An existing profile is only made current; an empty slot opens the create dialog
			// instead.
			if(PlayerData.HasProfile(myProfileIndex))
			{
				PlayerData.CurrentProfileIndex = myProfileIndex;
				return;
			}
			
			CreateProfile();
		}
		
		private void OnCreateProfileDialog(int selectedButtonIndex)
		{
			// Button 1 is the create button in the array built in CreateProfile. An invalid name
			// returns early, which leaves the dialog open.
			if(selectedButtonIndex == 1) // Create
			{
				if(!PlayerData.NameIsValid(nameProfileDialog.Text, ProfileIndex, buttonCount))
				{
					return;
				}

				PlayerData.CreateProfile(myProfileIndex, nameProfileDialog.Text);
				Init(myProfileIndex);
				PlayerData.CurrentProfileIndex = myProfileIndex;
			}
			// Any result other than -1 closes the dialog, including cancel (0), and clears the
			// reference so a new dialog can open.
			if(selectedButtonIndex != -1 && nameProfileDialog)
			{
				nameProfileDialog.Close();
				nameProfileDialog = null;
			}
		}
		
		private void OnEnable()
		{
			buttonCount++;
		}

		private void OnDisable()
		{
			buttonCount--;
		}

		private void OnEditProfileDialog(int selectedButtonIndex)
		{
			if(selectedButtonIndex == 1) // Rename
			{
				if(!PlayerData.NameIsValid(nameProfileDialog.Text, ProfileIndex, buttonCount))
				{
					return;
				}
				
				PlayerData.SetProfileName(myProfileIndex, nameProfileDialog.Text);
				Init(myProfileIndex);
				
			}
			if(selectedButtonIndex != -1 && nameProfileDialog)
			{
				nameProfileDialog.Close();
				nameProfileDialog = null;
			}
		}

		public bool HasProfile => PlayerData.HasProfile(myProfileIndex);
		public void Init(int profileIndex)
		{
			myProfileIndex = profileIndex;

			// Uses the current index so the indicator and background match the selection before
			// the name and buttons are set.
			OnProfileSelected(PlayerData.CurrentProfileIndex);

			// Renames the GameObject to the profile name, which DeleteProfile and ToString later
			// read. An empty name hides the name text.
			name = PlayerData.GetProfileName(myProfileIndex);
			profileNameText.SetText(name);
			profileNameText.gameObject.SetActive(!string.IsNullOrEmpty(name));
			SetButtons();
		}

		private void SetButtons()
		{
			bool hasProfile = HasProfile;
			editButton.gameObject.SetActive(hasProfile);
			// Delete is offered only while more than one profile exists, so the last profile
			// cannot be removed from a slot.
			deleteButton.gameObject.SetActive(hasProfile && PlayerData.ProfilesCount > 1);
			createNewText.gameObject.SetActive(!hasProfile);
			if(!hasProfile)
			{
				profileBackground.sprite = emptySprite;
			}
		}

		private void CreateProfile()
		{
			// Returning early while a dialog is open stops a second input popup from replacing the
			// stored reference.
			if(nameProfileDialog)
			{
				return;
			}
			nameProfileDialog = PopupManager.PopWindow<TMPInputDialog>(PopupManager.popupList.inputPopup);
			nameProfileDialog.Init(OnCreateProfileDialog, createTitle, enterName, PlayerData.MaxNameLength, new[] { nameProfileDialog.cancel, Localization.Localize("GUI_ProfileMenu_Create") });
			nameProfileDialog.SetValidation(ValidateName);
			nameProfileDialog.SetPlaceHolderText(enterName);
		}

		private void DeleteProfile()
		{
			var deleteDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
			// Choice 1 is the delete button in the array below, and every choice closes the
			// dialog.
			deleteDialog.Init(i =>
			{
				if(i == 1)
				{
					PlayerData.DeleteProfile(myProfileIndex);
				}
				deleteDialog.Close();
			}, deletePlayerTitle, Localization.Localize(deleteMessage).Replace("%player%", name), new[]
			{
				Localization.Localize(deleteDialog.cancel), 
				Localization.Localize("GUI_ProfileMenu_Delete")
			});
		}

		private void EditProfile()
		{
			if(nameProfileDialog)
			{
				return;
			}
			nameProfileDialog = PopupManager.PopWindow<TMPInputDialog>(PopupManager.popupList.inputPopup);
			nameProfileDialog.Text = PlayerData.GetProfileName(myProfileIndex);
			nameProfileDialog.Init(OnEditProfileDialog, renameTitle, enterName, PlayerData.MaxNameLength, new[] { nameProfileDialog.cancel, Localization.Localize("GUI_ProfileMenu_Rename") });
			nameProfileDialog.SetValidation(ValidateName);
			nameProfileDialog.SetPlaceHolderText(enterName);
		}

		private void ValidateName(string name)
		{
			// Runs on each typed name, coloring the text and toggling the dialog buttons so an
			// invalid name cannot be confirmed.
			bool valid = PlayerData.NameIsValid(name, ProfileIndex, buttonCount);
			nameProfileDialog.SetInputTextColor(valid ? validColor : invalidColor);
			nameProfileDialog.SetButtonsInteractable(valid, cancelButtonIndex);
		}

		public override string ToString()
		{
			// Debug label such as "✔2 " plus the name, with the check mark only on the current
			// profile.
			return (myProfileIndex == PlayerData.CurrentProfileIndex ? "✔" : "") + myProfileIndex + " " + name;
		}
	}
}
