/*
 * Base for minigame windows that show a copy of the hero. Cloning replaces any previous copy,
 * parents the new one under heroPlace, removes the first item held in each hand and plays the idle
 * animation. Completing the game plays the result animation if it has a clip.
 */
using UnityEngine;
using ALSATO;
using ALSATO.MiniGames;
using ELRENOR;

public abstract class Minigame_CloneCharacter : MiniGameWindow
{
    protected Character character;
    public Transform heroPlace;

	public TimedAnimation resultAnimation;

	public TimedAnimation idleAnimation;

	public void CloneCharacter() {
		// Destroyed immediately so the old copy is gone before the new one is created and placed.
		if (character) DestroyImmediate(character.gameObject);

		if (!Hero.Instance)
			return;

		character = CharacterCloner.Clone(Hero.Instance.Character);
		if (!character)
			return;

		character.gameObject.AddComponent<CinematicCharacter>();
		character.transform.SetParent(heroPlace, false);
		character.transform.Reset();
		character.AnimateInMinigames = true;

		DeleteProps();

		idleAnimation.StartPlayOn(character);

		character.ShowOutline(false);
	}

	private void DeleteProps() {
		if (character.rightHand.childCount > 0) {
			DestroyImmediate(character.rightHand.GetChild(0).gameObject);
		}
		if (character.leftHand.childCount > 0) {
			DestroyImmediate(character.leftHand.GetChild(0).gameObject);
		}
	}

	public override void OnGameCompleted(){
		base.OnGameCompleted();
		if (resultAnimation.HasClip())
			resultAnimation.StartPlayOn(character);
	}
}
