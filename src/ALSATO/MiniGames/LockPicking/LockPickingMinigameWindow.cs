/*
 * Initialises lock picking from its preset by hiding the surplus slots, and adds a Mistake
 * animation to every wrong answer.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ALSATO.MiniGames.LockPicking
{
    public class LockPickingMinigameWindow : MiniGameWindow
    {
        [HideInInspector] public LockPickingMinigamePreset currentPreset;

        [SerializeField] private LockPicking_Slot[] slots;

        public override Type PresetType => typeof(LockPickingMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            currentPreset = BaseInit<LockPickingMinigamePreset, LockPickingMinigameState, LockPickingMinigameWindow>(owner, customer, preset);
            
            // Slots are hidden from the end. With 4 slots and nbSlot 2, slots[3] and slots[2] are
            // hidden; when nbSlot is at least the slot count, nothing is hidden.
            int toDesactivate = slots.Length - currentPreset.nbSlot;
            for (int i = 0; i < toDesactivate; i++)
            {
                slots[slots.Length - 1 - i].gameObject.SetActive(false);
            }
        }
        
        public override void OnGameIncorrect()
        {
            base.OnGameIncorrect();
            // The trigger fires after the base handling of the wrong answer.
            gameplayAnimator.SetTrigger("Mistake");
        }
    }
}
