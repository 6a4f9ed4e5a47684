/*
 * Level type for interrogation cutscenes. It counts as free when its number is within the
 * free-level count. It leaves results, stars and diamonds untouched, has no end-of-gameplay event
 * or end wait, and reports a duration of zero. On Finish it opens the loading screen immediately
 * and returns to the world map. It uses the default steps for levels without customers.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using static ALSATO.ScoreSystem;
using ALSATO.LevelScheduling;
using ALSATO;

public class InterrogationLevel : CutsceneLevel
{
	public override bool IsFreeToPlay => levelNumber <= IAPManager.NumberOfFreeLevels;

	public override void ChangeResult(LevelResult result, ref int totalStars, ref int totalDiamond)
	{ }

	public override void Finish()
	{
		GameEventSystem.Events.requestOpenLoadingScreenImmediate.Invoke();
		LevelsManifest.LoadWorldMap();
	}

	public override WaitForEvent GetWaitForLevelEnd(EventHolder events)
	{
		return null;
	}

	public override Level NewLevel()
	{
		throw new NotImplementedException();
	}

	public override string Description { get; }

	public override void OnEditorLevelLoaded()
	{ }

	public override GameEvent GetEndOfGamePlayEvent()
	{
		return null;
	}

	public override Type[] GetDefaultLevelSteps()
	{
		return LevelStepsContainer.DefaultStepsForLevelWithoutCustomers;
	}

	public override int GetDuration() { return 0; }
}
