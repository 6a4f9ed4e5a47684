/*
 * A piece shown around the symbol being searched. A click on a true piece validates it on the active master; a fake
 * piece counts a mistake and goes away.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Symbols
{
    public class Symbol : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private float tweenDuration = 0.25f;

        [HideInInspector]
        public bool isGood;

        private bool gone;

        public Image image => GetComponent<Image>();

        public void Appear()
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, tweenDuration);
        }

        public void Disappear()
        {
            if (gone)
            {
                return;
            }
            gone = true;
            transform.DOKill();
            transform.DOScale(0f, tweenDuration).OnComplete(() => Destroy(gameObject));
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (gone)
            {
                return;
            }

            SymbolsContainer container = FindObjectOfType<SymbolsContainer>();
            if (isGood)
            {
                container._context.OnGameCorrect(transform, "minigameClickParticlesPool", true);
                container.Current.ValidatePiece(this);
            }
            else
            {
                container._context.OnGameIncorrect();
                Disappear();
            }
        }
    }
}
