/*
 * Scales a gauge fill between minScale and maxScale according to the TotalProgress of the single
 * gesture given to InitWithParams. It listens to the shared gesture-progress event only while
 * enabled, and shows its container only for gauge parameters.
 */
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
	public class SimpleGameGauge : MonoBehaviour
	{
		[SerializeField] float minScale = .5f;
		[SerializeField] float maxScale = 1;
		[SerializeField] Transform gaugeContainer;
		[SerializeField] Transform gaugeFill;
		
		private BaseGesture myGesture;

		private void OnEnable() {
			ELRENOR.GameEventSystem.Events.onGestureProgress.AddListener( OnProgress, this);
		}

		private void OnDisable() {
			ELRENOR.GameEventSystem.Events.onGestureProgress.RemoveListener( OnProgress, this);
		}

		private void OnProgress( BaseGesture gesture )
		{
			// Progress events from every other gesture are dropped; before InitWithParams only a
			// null gesture would match.
			if ( gesture != myGesture ) return;
			// Mathf.Lerp clamps progress to [0, 1]; with scales 0.5 to 1, a progress of 0.5 gives
			// 0.75.
			gaugeFill.DOScale( Mathf.Lerp( minScale, maxScale, gesture.TotalProgress ), 0.35f );
			gaugeFill.localScale = Mathf.Lerp( minScale, maxScale, gesture.TotalProgress )*Vector3.one;
		}

		public void InitWithParams( GestureParameters parameters, BaseGesture gesture  ) {
			myGesture = gesture;
			gaugeContainer.gameObject.SetActive(parameters.IsGauge);

			// Resets the fill to its smallest size for the new gesture.
			gaugeFill.localScale = new Vector3( minScale, minScale, minScale );
		}
	}
}
