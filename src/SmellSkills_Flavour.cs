/*
 * A flavour to smell in the smell-skills mini-game. A click chooses it: the good flavour wins the game with its data,
 * a wrong one counts a mistake and fades out. The window's OnSuccess broadcast locks every flavour.
 */
using ALSATO.MiniGames.SmellSkills;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SmellSkills_Flavour : MonoBehaviour, IPointerClickHandler
{
    public int flavourID;
    [HideInInspector]
    public bool goodFlavour;

    [SerializeField]
    private SmellSkills_FlavourData data;
    [SerializeField]
    private Image image;

    private bool chosen;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (chosen)
        {
            return;
        }
        chosen = true;

        var window = GetComponentInParent<SmellSkillsMinigameWindow>();
        if (goodFlavour)
        {
            window.Success(data);
        }
        else
        {
            window.OnGameIncorrect();
            if (image)
            {
                image.DOFade(0.3f, 0.3f);
            }
        }
    }

    private void OnSuccess()
    {
        chosen = true;
    }
}
