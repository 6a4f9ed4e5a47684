/*
 * Asset listing the gesture steps of a simple game. Play notifies the provider, then creates a
 * runner object named "SG_" plus the asset name and starts it. The editor clamps each tolerance
 * into the range 0 to 1.
 */
using UnityEngine;
using ELRENOR;

namespace ALSATO {
	public class SimpleGame : ResultGame {

		public GestureParameters[] gesturesParameters;
		public int quickActionTime = 4000;

		void OnValidate()
		{
			foreach (var gestureParameters in gesturesParameters)
			{
				gestureParameters.gestureTolerance = Mathf.Clamp01( gestureParameters.gestureTolerance );
			}
		} 

		public override int GetMaxMoodGain() {
			// Without a quick action the gain drops by one; for example, a maximum of 3 with
			// quickActionTime 0 gives 2.
			return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSimpleGame - ( quickActionTime > 0 ? 0 : 1 );
		}

		public SimpleGameRunner Play(ISimpleGameDataProvider dataProvider) {
			var gameObject = new GameObject("SG_" + name);
			dataProvider.OnStartGame();
			
			SimpleGameRunner simpleGameRunner = gameObject.AddComponent<SimpleGameRunner>();
			simpleGameRunner.Execute(this, dataProvider);
			return simpleGameRunner;
		}

		[CheatFunction(CheatCategory.InGame, true)]
		static void FinishSimpleGame()
		{
			// The cheat finishes every BaseGesture in the scene.
			var gestures = FindObjectsOfType<BaseGesture>();
			foreach (var gesture in gestures)
			{
				gesture.CheatFinish();	
			}
		}
	}
}
