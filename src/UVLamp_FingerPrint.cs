/*
 * A hidden fingerprint of the UV lamp mini-game: it fills while it stays in the lamp's light, is then validated on
 * the window and, when its animation ends, counted as found.
 */
using ALSATO.MiniGames;
using ALSATO.MiniGames.UV_Lamp;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class UVLamp_FingerPrint : Minigame_ElementToFindAndFill
{
    private UVLampMinigameWindow context;

    public override void Init(MiniGameWindow game)
    {
        context = (UVLampMinigameWindow)game;
        containingRect = context.lightRect;
        fillTime = context.completionTime;
        base.Init(game);
    }

    public override bool CheckIfContains()
    {
        return Vector2.Distance(rect.anchoredPosition, containingRect.switchToRectTransform(rect)) < containingRect.rect.width / 2;
    }

    public override void Blink()
    {
        context.ValidateEvidence();
        base.Blink();
    }

    public override void OnAnimationFinished()
    {
        context.IncreaseProgress();
        base.OnAnimationFinished();
    }
}
