/*
 * Starts the minigame on request; the timer runs only outside tutorials and only when it isn't
 * disabled.
 */
using DG.Tweening;
using ALSATO;
using ALSATO.MiniGames;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameTopBar_UI_RJ : MiniGameTopBar_UI
{
	protected override void OnEnable() {
	}

	public void BeginTimer() {
		if(!minigameWindow.isTutorial && !minigameWindow.disableTimer) hasInit = true;
		beginMinigame = true;
	}

}
