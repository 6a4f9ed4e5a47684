/*
 * Shows a cinematic multiple-choice popup. InitWithParameters fills the buttons with localized
 * text from the parameters. Open enables the buttons, slides them in and pauses the cinematic
 * director. The first press locks every button and records the index; the chosen button plays its
 * selection animation and then calls Close, while the others slide out. When OnClosed runs, the
 * chosen outcome is shown as a subtitle, and optional mouth movement and animation clips are
 * applied to the named character. The director resumes only when the subtitle's callback fires.
 */
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using UnityEngine;

public class CineMultipleChoicePopup : CinePopupWindow
{
	private CineMultipleChoicePopupParameters parameters;
	[SerializeField] private List<InterrogationChoiceButton> choiceButtons;
	[SerializeField] private float tweenDistance;
	[SerializeField] private float tweenDuration;
	[SerializeField] private float tweenButtonDelay = 0.2f;

	/// <summary>
	/// -1 means no choice has been made yet. OnButtonPressed ignores later presses once this holds
	/// an index, and OnClosed indexes the choices list with it.
	/// </summary>
	private int selectedButtonIndex = -1;

	public override void Open()
	{
		for (int i = 0; i < choiceButtons.Count; i++)
		{
			choiceButtons[i].SetButtonActive(true);
		}
		AnimateButtonsIn();
		ALSATO.CineDirectorController.Instance.Director.Pause();
		base.Open();
	}

	public override void InitWithParameters(CinePopupParameters p_parameters, double clipLength = -1)
	{
		parameters = p_parameters as CineMultipleChoicePopupParameters;
		// Loops over the choices, not the buttons, so choiceButtons needs at least as many entries
		// as there are choices. Extra buttons keep their earlier text.
		for (int i = 0; i < parameters.choices.Count; i++)
		{
			var choice = parameters.choices[i];
			choiceButtons[i].SetText(Localization.Localize(choice.choiceButtonLocalizationID));
		}
	}

	public void AnimateButtonsIn()
	{
		for (int i = 0; i < choiceButtons.Count; i++)
		{
			// Staggers the entry: button i starts after tweenButtonDelay * i, e.g. 0, 0.2 and 0.4
			// s with the default delay.
			choiceButtons[i].AnimateIn(tweenDistance, tweenButtonDelay * i, tweenDuration);
		}
	}

	public void AnimateButtonsOut()
	{
		for (int i = 0; i < choiceButtons.Count; i++)
		{
			if (i == selectedButtonIndex)
			{
				choiceButtons[i].AnimateSelection(Close);
			}
			else
			{
				choiceButtons[i].AnimateOut(tweenDistance, 0, tweenDuration);
			}
		}
	}

	public void OnButtonPressed(int buttonIndex)
	{
		if (selectedButtonIndex != -1)
		{
			return;
		}
		for (int i = 0; i < choiceButtons.Count; i++)
		{
			choiceButtons[i].SetButtonActive(false);
		}
		selectedButtonIndex = buttonIndex;
		AnimateButtonsOut();
	}

	public override void OnClosed()
	{
		// Expects a choice to exist; here Close is reached through the selected button's
		// AnimateSelection callback.
		DisplaySubtitle(parameters.choices[selectedButtonIndex]);
		base.OnClosed();
	}

	private void DisplaySubtitle(CineMultipleChoicePopupParameters.CineChoice choice)
	{
		// If no GameObject has that name, character is null and both character-specific steps
		// below are skipped.
		var character = GameObject.Find(choice.characterName)?.GetComponentInChildren<ALSATO.CharacterBehaviour>();
		string subtitle = Localization.Localize(choice.choiceOutcomeLocalizationID);
		// The config flag replaces the localized outcome with the raw text stored in the choice.
		if (AutoSingleton<ALSATO.Config>.Instance.ignoreLocalizationInCinematics)
			subtitle = choice.choiceOutcomeTextToDisplay;
		if (character && choice.overrideMouthMovementOfCharacter && choice.moveMouthDuration > 0)
		{
			character.Character.EnableMouthMovement(choice.moveMouthDuration);
		}
		Singleton<ALSATO.SubtitleManager>.Instance.OpenWithText(subtitle, true, delegate
		{
			ALSATO.CineDirectorController.Instance.Director.Play();
		});

		if (character && choice.clips != null && choice.clips.Count > 0)
			character.Character.ChangeCinematicAnimation(choice.clips);
	}
}
