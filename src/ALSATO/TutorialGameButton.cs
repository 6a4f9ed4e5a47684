/*
 * A tutorial button that becomes requested when a hint balloon opens with a name equal to this
 * GameObject's name, and then announces itself through tutorialHintRequested. It detects clicks
 * itself each frame by testing the mouse position against its Pointable hitboxes. A press while
 * requested closes the hint, skips the current dialog and plays the click sound.
 */
namespace ALSATO
{
	using ELRENOR;
	using UnityEngine;

	public class TutorialGameButton : GameButton
	{
		#region Public Attributes

		#endregion
		#region Protected Members

		#endregion
		#region Private Members

		bool isRequested = false;
		Pointable _pointable;
		#endregion
		#region Public Properties

		/// <summary>
		/// Looks up the Pointable once and caches it on first use.
		/// </summary>
		public Pointable Pointable => _pointable ? _pointable : _pointable = GetComponent<Pointable>();

		#endregion
		#region MonoBehaviour
		protected override void OnEnable()
		{
			base.OnEnable();
			// Registered with this as owner, so UnregisterFromAllEvents(this) in OnDisable removes
			// it.
			GameEventSystem.Events.tutorialHintBalloonOpened.AddListener(OnTutorialBalloonOpened, this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Converts the mouse to world space with the main camera so it can be tested
				// against the hitboxes.
				Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				if (Pointable.HitboxesContainPoint(mousePosition))
				{
					OnButtonPressed();
					// gameButtonClicked fires for every press inside the hitboxes, even when the
					// button was not requested.
					GameEventSystem.Events.gameButtonClicked.Invoke(this);
				}
			}
		}
		#endregion

		private void OnTutorialBalloonOpened(string hintButtonName)
		{
			if (hintButtonName == gameObject.name)
			{
				isRequested = true;
				GameEventSystem.Events.tutorialHintRequested.Invoke(this);
			}
		}

		public void OnButtonPressed()
		{
			if (isRequested)
			{
				GameEventSystem.Events.tutorialHintCloseRequest.Invoke();
				// The flag is cleared right after the close request, so a second press does
				// nothing until the hint is requested again.
				isRequested = false;
				GameEventSystem.Events.dialogSkipped.Invoke(); //pass the dialog
				OnClickedSFX();
			}
		}


	}
}
