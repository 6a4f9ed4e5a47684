/*
 * Finds the child character, turns on its minigame animation, and hides its outline on enable and
 * again every frame.
 */
using ALSATO;
using ELRENOR;

public class ObjectAnalyze_Character : ELRENORMono
{
    private Character character;

    private void OnEnable() {
        character = GetComponentInChildren<Character>();
        character.ShowOutline(false);
        character.AnimateInMinigames = true;
    }

    private void Update() {
        character.ShowOutline(false);
    }
}
