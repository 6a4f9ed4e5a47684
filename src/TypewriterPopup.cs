/*
 * Types up to three lines (place, date, hour) letter by letter into one of four corner text
 * fields, playing a typing sound for each non-space character, and closes after a pause.
 * InitWithParameters must run first: it picks the target field, may shrink the timings to fit the
 * clip, and starts the Type coroutine. Each typed line is kept in currentTexts so later lines can
 * be drawn beneath the earlier ones. A cinematic skip destroys the popup at once.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;

public class TypewriterPopup : CinePopupWindow
{
	[SerializeField] private TextMeshProUGUI downLeftText;
	[SerializeField] private TextMeshProUGUI downRightText;
	[SerializeField] private TextMeshProUGUI upLeftText;
	[SerializeField] private TextMeshProUGUI upRightText;
	[SerializeField] private float letterDelay = 0.1f;
	[SerializeField] private float lineDelay = 0.2f;
	[SerializeField] private float closeTime = 3f;
	[SerializeField] private SFX typeSFX;
	[Header("Delays")]
	[SerializeField] private float startDelay;
	private float maxTime;
	private TypewriterParameters typeData;
	private TextMeshProUGUI displayedText;
	private string[] currentTexts;
	/// <summary>
	/// Index of the line being typed. TypeLine advances it after each finished line, and Type reads
	/// earlier entries through line - 1 and line - 2.
	/// </summary>
	private int line;

	protected override void OnEnable()
	{
		base.OnEnable();
		currentTexts = new string[3];
		upLeftText.text = upRightText.text = downRightText.text = downLeftText.text = "";
		GameEventSystem.Events.cinematicSkipped.AddListener(OnSkipPressed, this);
	}

	private void OnSkipPressed()
	{
		Destroy(gameObject);
	}

	private IEnumerator Type()
	{
		yield return new WaitForSeconds(startDelay);
		if (typeData.place != null)
		{
			yield return TypeLine(typeData.place);
		}
		yield return new WaitForSeconds(lineDelay);
		if (typeData.date != null)
		{
			// Prefixes the typed place line so the date appears under it; this relies on the place
			// line having been typed.
			yield return TypeLine(typeData.date, currentTexts[line - 1] + "\n");
		}
		yield return new WaitForSeconds(lineDelay);
		if (typeData.hour != null)
		{
			yield return TypeLine(typeData.hour, currentTexts[line - 2] + "\n" + currentTexts[line - 1] + "\n");
		}
		yield return new WaitForSeconds(closeTime);
		Close();
	}

	private IEnumerator TypeLine(string lineToType, string savedText = "")
	{
		lineToType = Localization.Localize(lineToType);
		// i counts the characters shown, so Substring(0, i) reveals one more letter per step;
		// spaces appear without a sound.
		for (int i = 1; i <= lineToType.Length; i++)
		{
			if (lineToType[i - 1] != ' ')
			{
				SFXSingletonPlayer.StaticPlay(typeSFX, audioMixerGroup);
			}
			currentTexts[line] = lineToType.Substring(0, i);
			displayedText.text = savedText + currentTexts[line];
			yield return new WaitForSeconds(letterDelay);
		}
		line++;
	}

	public override void InitWithParameters(CinePopupParameters parameters, double clipLength = -1)
	{
		var data = parameters as TypewriterParameters;
		if (data == null)
		{
			Debug.LogError("CinePopupParameters must be of type TypewriterParameters!");
			return;
		}

		typeData = data;
		maxTime = (float)clipLength;
		// Timings are fitted only for clips longer than 10 s; shorter clips, or the default -1,
		// keep the serialized values.
		if (maxTime > 10f)
		{
			// Estimated run time: one letterDelay per character, plus two line gaps and the close
			// pause; startDelay is not included. E.g. 30 characters with the defaults gives 3 +
			// 0.4 + 3 = 6.4 s.
			float totalTime = ((typeData.place?.Length ?? 0) + (typeData.date?.Length ?? 0) + (typeData.hour?.Length ?? 0)) * letterDelay + lineDelay * 2 + closeTime;
			if (totalTime > maxTime)
			{
				// A small overrun only shortens the close pause: e.g. 12 s against an 11 s clip
				// with closeTime 3 gives 1 < 2, so closeTime becomes 2. Larger overruns scale all
				// three delays by maxTime / totalTime.
				if (totalTime - maxTime < closeTime - 1f)
				{
					closeTime -= totalTime - maxTime;
				}
				else
				{
					float ratio = maxTime / totalTime;
					closeTime *= ratio;
					lineDelay *= ratio;
					letterDelay *= ratio;
				}
			}
		}

		switch (typeData.displayMode)
		{
			case TypewriterParameters.DisplayMode.DownLeft:
				displayedText = downLeftText;
				break;
			case TypewriterParameters.DisplayMode.DownRight:
				displayedText = downRightText; break;
			case TypewriterParameters.DisplayMode.UpLeft:
				displayedText = upLeftText;
				break;
			case TypewriterParameters.DisplayMode.UpRight:
				displayedText = upRightText;
				break;
			default:
				break;
		}
		displayedText.text = "";
		StartCoroutine(Type());
	}
}
