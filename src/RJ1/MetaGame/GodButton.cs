/*
 * The button of a god on the temple screen (its Button's click is wired by the god's symbol). It
 * scales away, and stops answering, while the ring is focused.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace RJ1.MetaGame
{
    internal class GodButton : ELRENORMono
    {
        public GodSymbol symbol;

        [SerializeField] private float toggleDuration = 0.2f;

        // Shown at once, ready to be clicked.
        public void Init()
        {
            transformCached.DOKill();
            transformCached.localScale = Vector3.one;
            GetComponent<Button>().enabled = true;
        }

        public void ToggleShow(bool show)
        {
            transformCached.DOKill();
            transformCached.DOScale(show ? Vector3.one : Vector3.zero, toggleDuration);
            GetComponent<Button>().enabled = show;
        }
    }
}
