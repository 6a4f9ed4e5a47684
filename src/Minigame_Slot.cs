/*
 * A slot of a mini-game's result list. DisplayElement shows what was found (sprite and localized description) and
 * pops it in; when the pop ends it asks the window whether the game is complete.
 */
using ALSATO.MiniGames;
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Minigame_Slot : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private TextMeshProUGUI descriptionText;
    [SerializeField]
    private float popDuration = 0.3f;

    [HideInInspector]
    public MiniGameWindow context;

    public RectTransform rect => (RectTransform)transform;

    public void DisplayElement(Sprite sprite, string description)
    {
        image.sprite = sprite;
        image.enabled = true;
        descriptionText.text = Localization.Localize(description);
        image.transform.localScale = Vector3.zero;
        image.transform.DOScale(1f, popDuration).OnComplete(() =>
        {
            if (context)
            {
                context.CheckIfCompleted();
            }
        });
    }
}
