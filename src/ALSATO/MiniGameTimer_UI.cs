/*
 * Draws a countdown bar whose fill is timeLeft divided by totalTime. Heart markers sit along the
 * bar at their times and stay lit while their time is no more than the time left. With a positive
 * fillSpeed, a coroutine eases the fill toward its target once the top bar has initialised;
 * otherwise the fill jumps straight to it. CursorPosition gives the world point at the current end
 * of the fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ELRENOR;

namespace ALSATO {
	public class MiniGameTimer_UI : MonoBehaviour {


		[SerializeField]
		GameObject timerHeartPrefab;
		[SerializeField]
		Image timerFillImage;
		[SerializeField]
		float fillSpeed;

		Dictionary<int, GameObject> hearts;
		int totalTime;
		int timeLeft;
		Vector2 left;
		Vector2 right;
		MiniGameTopBar_UI topBar;
		float wantedFillAmount;

		public Vector2 CursorPosition => Vector2.Lerp(left, right, timerFillImage.fillAmount);

		public void InitWithHeartTimes(int[] heartTimes, int p_totalTime, MiniGameTopBar_UI _topBar) {
			topBar = _topBar;
			totalTime = p_totalTime;
			hearts = new Dictionary<int, GameObject>();
			var rectCached = timerFillImage.GetComponent<RectTransform>();
			var rect = rectCached.rect;

			// The bar ends are first taken in the rect's local space to place the hearts, then
			// converted to world space for CursorPosition; a heart at 30 of 60 lands at the
			// midpoint.
			left = new Vector3(rect.xMin, rect.center.y);
			right = new Vector3(rect.xMax, rect.center.y);

			if (timerHeartPrefab) {
				for (int i = 0; i < heartTimes.Length; ++i) {
					int heartTime = heartTimes[i];
					var heartObject = Instantiate(timerHeartPrefab, transform, false);
					
					heartObject.transform.localPosition = Vector2.Lerp(left, right,(float)heartTime / (float)totalTime);
					// Dictionary.Add throws if two hearts share the same time.
					hearts.Add(heartTime, heartObject);
				}
			}

			left = rectCached.TransformPoint(left);
			right = rectCached.TransformPoint(right);

			timerFillImage.fillAmount = 1f;
			if(fillSpeed > 0f) {
				StartCoroutine(UpdateFill());
			}
		}


		IEnumerator UpdateFill() {
			yield return new WaitUntil(()=> topBar.hasInit);

			while (true) {
				float diff = wantedFillAmount - timerFillImage.fillAmount;

				if(diff > 0f) { // positive
					float speed = fillSpeed * Time.deltaTime;
					if(speed > diff) {
						speed = diff;
					}
					timerFillImage.fillAmount += speed;
				} else if(diff < 0f) {
					// A negative step is clamped so the fill never drops below its target.
					float speed = -fillSpeed * Time.deltaTime;
					if(speed < diff) {
						speed = diff;
					}
					timerFillImage.fillAmount += speed;
				}
				yield return null;
			}
		}

		public void UpdateWithTimeLeft(int timeLeft) {
			foreach (var heartTime in hearts.Keys) {
				// Each heart's first child has its children toggled, staying lit while the heart's
				// time is at most the time left.
				hearts[heartTime].transform.GetChild(0).SetChildrenActive(heartTime <= timeLeft);
			}
			float fill = (float)timeLeft/(float)totalTime; 
			wantedFillAmount = fill;
			if(fillSpeed <= 0f)
				timerFillImage.fillAmount = fill;
		}


	}
}
