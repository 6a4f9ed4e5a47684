/*
 * Stores matching rules: each Match pairs two clue assets with a Success or Fail result, a new
 * clue and localized result sentences.
 */
using UnityEngine;

using ELRENOR;

public class MatchManager : ScriptableObject
{

	[SerializeField]public Match[] matchs;

	[LocalizedText] public string[] BasicFailSentences;

	[System.Serializable]
	public struct Match{
		public enum Result{
			Success,
			Fail
		}
		public ScriptableObject clue1;
		public ScriptableObject clue2;
		public Result result;
		public ScriptableObject newClue;
		[LocalizedText] public string[] resultSentence;
	}
}
