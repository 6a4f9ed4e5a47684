/*
 * Symbols minigame: the preset lists symbols, the state base binds animator states to the window,
 * and the window, after the shared BaseInit, initialises the scene's SymbolsContainer and clones
 * the character. Tutorial presets disable the SymbolRotator. Finished fires the victory animation
 * and lays out one result icon per preset symbol, one every 0.1 seconds.
 */
using ELRENOR;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using ALSATO.MiniGames;

namespace ALSATO.MiniGames.Symbols
{
    public class SymbolsMinigamePreset : MiniGamePreset
    {
        public Symbol[] symbols;

        [System.Serializable]
        public struct Symbol
        {
            public SymbolMaster_Preset symbol;
            public int possibilities;
        }
    }


    public abstract class SymbolsMinigameState : BaseMinigameState<SymbolsMinigameWindow>
    {
    }

    public class SymbolsMinigameWindow : Minigame_CloneCharacter
    {
        public override System.Type PresetType => typeof(SymbolsMinigamePreset);

        [HideInInspector]
        public SymbolsMinigamePreset currentPreset = null;

        [SerializeField]
        private RectTransform symbolResult;
        [SerializeField]
        private RectTransform resultParent;



        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset = null)
        {
            currentPreset = BaseInit<SymbolsMinigamePreset, SymbolsMinigameState, SymbolsMinigameWindow>(owner, customer, preset);

            FindObjectOfType<SymbolsContainer>().Init();

            if (currentPreset.isTutorial)
            {
                FindObjectOfType<SymbolRotator>().enabled = false;
            }

            CloneCharacter();
        }

        protected override void OnDestroy()
        {
            // Turns the cloned-from character's outline back on when the window goes away.
            character?.ShowOutline(true);
            base.OnDestroy();
        }

        public void Finished()
        {
            GameplayAnimator.SetTrigger("victory");
            StartCoroutine(DisplayResult());
        }

        private IEnumerator DisplayResult()
        {
            for (int i = 0; i < currentPreset.symbols.Length; i++)
            {
                SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.symbolPop, SoundParameters.Instance.miniGameAMG);
                var newResult = Instantiate(symbolResult, resultParent);
                newResult.GetComponentInChildren<Image>().overrideSprite = currentPreset.symbols[i].symbol.mainSprite;
                // x = 200i + 100 − 100n centres the row with 200 between icons; for 3 symbols the
                // positions are −200, 0 and 200.
                newResult.anchoredPosition = new Vector2(0 - 100 * currentPreset.symbols.Length + 200 * (i + 1) - 100, 0);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
