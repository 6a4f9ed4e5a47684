/*
 * Serializable data for one multiple-choice popup: each choice pairs button and outcome texts with
 * an optional character name, whose mouth movement and animation clips the popup drives.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class CineMultipleChoicePopupParameters : CinePopupParameters
{
	[System.Serializable]
	public struct CineChoice
	{
		public string choiceButtonString;
		[LocalizedText] public string choiceButtonLocalizationID;
		[Space] public string choiceOutcomeTextToDisplay;
		[LocalizedText] public string choiceOutcomeLocalizationID;
		[Space] public string characterName;
		[Space] public bool overrideMouthMovementOfCharacter;
		public int moveMouthDuration;
		public List<AnimationClip> clips;
	}

	public List<CineChoice> choices;
}
