/*
 * Sets up the smell skills round. It activates the setup named by the preset, finds the slot and
 * the active flavours, and marks one flavour as the good one. The flavour is either fixed by the
 * preset or chosen at random, and the FlavourIndicator is rotated to point at it. Success then
 * broadcasts OnSuccess, completes and finishes the game, and shows the found flavour in the slot.
 */
using System;
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.UI;
using System.Linq;
using static UnityEngine.Object;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace ALSATO.MiniGames.SmellSkills
{
    public class SmellSkillsMinigameWindow : Minigame_CloneCharacter
    {
        [HideInInspector] public SmellSkillsMinigamePreset currentPreset;

        Minigame_Slot slot;

        public override Type PresetType => typeof(SmellSkillsMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            // Get the preset
            currentPreset = this.BaseInit<SmellSkillsMinigamePreset, SmellSkillsMinigameState, SmellSkillsMinigameWindow>(owner, customer, preset);
            transform.FindRecursive(currentPreset.GetASetup()).gameObject.SetActive(true);
            slot = FindObjectOfType<Minigame_Slot>();

            // Randomly select the flavour from wich you'll know it's good
            SmellSkills_Flavour[] flavours = FindObjectsOfType<SmellSkills_Flavour>();
            int index = 0;
            if (currentPreset.fixedFlavour)
            {
                index = (int)currentPreset.flavour;

                // A fixed flavour whose enum value is past the found flavours falls back to a
                // random index.
                if(index > flavours.Length - 1)
                {
                    Debug.LogError("The selected flavour doesn't appear in the current setup. Using random flavour instead.");
                    index = Random.Range(0, flavours.Length);
                }
            }
            else
            {
                    index = Random.Range(0, flavours.Length);
            }


            // The index counts from the end of the array. With 4 flavours, index 1 marks
            // flavours[2].
            flavours[flavours.Length - 1 - index].goodFlavour = true;

            // The rotation gives each flavour an equal share of a full turn, by flavourID. With 4
            // flavours and flavourID 2, that is 180 degrees.
            GameObject.Find("FlavourIndicator").transform.rotation = Quaternion.Euler(0, 0, 360f / flavours.Length * flavours[flavours.Length - 1 - index].flavourID);
            
            CloneCharacter();
        }

        public void Success(SmellSkills_FlavourData data)
        {
            // Calls OnSuccess on this object and its children; DontRequireReceiver avoids errors
            // when none define it.
            BroadcastMessage("OnSuccess", SendMessageOptions.DontRequireReceiver);
            // Win the minigame
            OnGameCompleted();
            OnGameFinished();
            slot.DisplayElement(data.sprite, data.description);
        }
    }
}
