/*
 * Creates a work gauge from a prefab inside a canvas placed at a world position, fades it in and
 * out through its CanvasGroup and shows progress as the image's fill amount.
 */
using ELRENOR;
using ELRENOR.Core.Extension;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace ALSATO
{
	public class WorkGauge_UI : ELRENOR.ELRENORMono
	{
		[SerializeField] Image progressImage;
		[SerializeField]int fadingTime= 1000;
		CanvasGroup canvasGroup;

		public static WorkGauge_UI Create(Vector3 position)
		{
			Debug.Log($"Create workgauge @ {position}");
			var canvas = PlaneProjHelper.AddWorkGaugeCanvas(position);
			canvas.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
			var obj = Instantiate(ScriptableObjectSingleton<InGamePrefabs>.Instance.workGauge, canvas.transform);
			// Set before Show, since Show fades only when a CanvasGroup is known.
			obj.canvasGroup = obj.GetComponent<CanvasGroup>();
			obj.Show();
			return obj;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			if (canvasGroup)
			{
				StopAllCoroutines();
				// fadingTime is in milliseconds, so 1000 gives a one-second fade.
				StartCoroutine(GroupAlpha(0, 1, fadingTime / 1000f));
			}
		}
		public void Hide(bool immediate = false)
		{

			if (canvasGroup && !immediate)
			{
				// Reactivated so the fade coroutine can run; the object is deactivated when the
				// fade ends.
				gameObject.SetActive(true);
				StopAllCoroutines();
				StartCoroutine(GroupAlpha(1, 0, fadingTime / 1000f, () => gameObject.SetActive(false)));
			}
			else
				gameObject.SetActive(false);
			}

		IEnumerator GroupAlpha(float startAlpha, float endAlpha, float fadingTime, Action onFinished = null)
		{
			canvasGroup.alpha = startAlpha;
			float time = 0;
			while (time < fadingTime)
			{
				yield return null;
				// Time.deltaTime is scaled, so a zero time scale holds the fade.
				time += Time.deltaTime;
				canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, time / fadingTime);
			}
			canvasGroup.alpha = endAlpha;
			onFinished?.Invoke();
		}

		public void SetProgress(float progress)
		{
			progressImage.fillAmount = progress;
		}
	}
}
