/*
 * Deactivates its own GameObject whenever enabled, so it never stays shown; its click handler is
 * empty.
 */
using ELRENOR;
using UnityEngine;

public class CrossPromotionButton : MonoBehaviour
{
	[SerializeField]
	private int promotionValue;

	private void OnEnable()
	{
		// Calling this inside OnEnable undoes every later SetActive(true) on this object
		// immediately.
		base.gameObject.SetActive(false);
	}

	public void OnButtonClicked()
	{
	}

	private static void ShowConnectionError()
	{
		ALSATO.GameParameters instance = ScriptableObjectSingleton<ALSATO.GameParameters>.Instance;
		BasePopupDialog.ShowInfo(instance.adsNetworkErrorTitle, instance.adsNetworkErrorMessage);
	}
}
