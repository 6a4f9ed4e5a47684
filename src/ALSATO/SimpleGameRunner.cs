/*
 * Runs the steps of a SimpleGame in order. Each gesture's completion event starts the next step,
 * after an optional delay given in milliseconds. After the last step, the provider receives the
 * quick-action deadline and simpleGameFinished is raised. When the level is cleared, the runner
 * destroys itself and the current gesture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;

namespace ALSATO {
	public class SimpleGameRunner : ELRENORMono {

		public ISimpleGameDataProvider dataProvider { get; private set; }
		SimpleGame simpleGame;

		int current;
		int quickActionDeadLine;
		BaseGesture currentGesture;

		private void OnEnable()
		{
			GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);
		}

		private void OnClearLevel()
		{
			if (gameObject)
			{
				Destroy(gameObject);
			}
			
			if (currentGesture && currentGesture.gameObject)
			{
				Destroy(currentGesture.gameObject);
			}
		}

		void OnDisable()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		public void Execute(SimpleGame game, ISimpleGameDataProvider provider) {
			dataProvider = provider;
			simpleGame = game;
			// The deadline is an absolute level time, and 0 means none; for example, level time
			// 10000 plus 4000 gives 14000.
			quickActionDeadLine = (game.quickActionTime == 0) ? 0 : LevelScheduling.LevelScheduler.LevelTime + game.quickActionTime;
			current = 0;
			GameEventSystem.Events.simpleGameStarted.Invoke(simpleGame);
			NextGesture(null);

		}

		void NextGesture(BaseGesture a)
		{

			if (currentGesture)
			{
				// Unsubscribes the finished gesture so it cannot start another step.
				currentGesture.onGestureComplete -= NextGesture;
			}

			if (current >= simpleGame.gesturesParameters.Length)
			{
				EndGame();
			}
			else
			{
				var param = simpleGame.gesturesParameters[current];
				if(param.delay > 0)
					StartCoroutine (StartGestureCoroutine(param));
				else
					StartGesture (param);
			}
		}

		System.Collections.IEnumerator StartGestureCoroutine(GestureParameters gestureParameters) {
			yield return new WaitForSeconds(gestureParameters.delay/1000f);
			StartGesture (gestureParameters);
		}

		void StartGesture(GestureParameters param) {
			var gesturePrefab = dataProvider.GetPrefab(param.gestureType); 
			currentGesture = PopupManager.PopWindow(gesturePrefab);
			dataProvider.OnNewGesture(current, currentGesture);
			currentGesture.InitWithParams(param);
			// Incremented after OnNewGesture, so the provider receives this gesture's zero-based
			// index.
			current++;
			currentGesture.onGestureComplete += NextGesture;
		}


		void EndGame()
		{
			dataProvider.OnEndGame(quickActionDeadLine);
			GameEventSystem.Events.simpleGameFinished.Invoke(simpleGame);
		}

		/// <summary>
		/// Closes the current gesture and drops its reference; EndGame is not called here.
		/// </summary>
		public void Cancel()
		{
			if (currentGesture)
			{
				currentGesture.Close();
				currentGesture = null;
			}
		}
	}
}
