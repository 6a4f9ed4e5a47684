/*
 * Drives the interrogation's choice buttons. All buttons are hidden on enable. InitWithChoices
 * shows and fills one button per string and staggers their entry. The first press locks every
 * button, animates the chosen one and slides the rest out. When the selection animation ends, the
 * chosen index goes to the InterrogationManager singleton to continue.
 */
using ELRENOR;
using UnityEngine;

public class InterrogationChoiceManager : MonoBehaviour
{
	[SerializeField] private InterrogationChoiceButton[] buttons;
	[SerializeField] private float tweenDistance = 2000;
	[SerializeField] private float tweenDelay = 0.5f;
	[SerializeField] private float tweenDuration = 1f;
	private int selectedChoice = -1;

	private void OnEnable()
	{
		HideAll();
	}

	public void HideAll()
	{
		foreach (var button in buttons)
		{
			button.SetVisible(false);
		}
	}

	public void ShowAll()
	{
		foreach (var button in buttons)
		{
			button.SetVisible(true);
		}
	}

	public void InitWithChoices(string[] choices)
	{
		HideAll();
		// choices must not outnumber buttons; buttons past the last choice stay hidden.
		for (int i = 0; i < choices.Length; i++)
		{
			buttons[i].SetVisible(true);
			buttons[i].SetText(choices[i]);
		}

		for (int i = 0; i < choices.Length; i++)
		{
			// Entry delays are i * tweenDelay, e.g. 0, 0.5 and 1 s for three choices with the
			// default.
			buttons[i].AnimateIn(tweenDistance, i * tweenDelay, tweenDuration);
			buttons[i].SetVisible(true);
			buttons[i].SetText(choices[i]);
			buttons[i].SetButtonActive(true);
		}
		// Reset here so the new set of choices accepts one press again.
		selectedChoice = -1;
	}

	public void OnButtonPressed(int buttonIndex)
	{
		if (selectedChoice != -1)
		{
			return;
		}
		selectedChoice = buttonIndex;
		for (int i = 0; i < buttons.Length; i++)
		{
			if (i == buttonIndex)
			{
				buttons[i].AnimateSelection(ContinueInterrogation);
			}
			else
			{
				buttons[i].AnimateOut(tweenDistance, 0, tweenDuration);
			}
			buttons[i].SetButtonActive(false);
		}
	}

	public void ContinueInterrogation()
	{
		Singleton<InterrogationManager>.Instance.PlayNextNode(selectedChoice);
	}
}
