/*
 * UV-lamp minigame. Init picks a random setup name, activates the child found by that name, and
 * initialises each fingerprint under it. Each fingerprint raises the evidence count and gets a
 * checkbox placed 0.8 units right of the previous one. ValidateEvidence plays correct feedback and
 * enables the checkbox at the current progress index. IncreaseProgress completes and finishes the
 * game once every evidence is counted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.Serialization;

namespace ALSATO.MiniGames.UV_Lamp
{
    public class UVLampMinigamePreset : MiniGamePreset
    {
        public string[] setups;

        public string GetASetup()
        {
            return setups.GetElementAtRandomIndex();
        }
    }

    public abstract class UVLampMinigameState : BaseMinigameState<UVLampMinigameWindow>
    {
    }

    public class UVLampMinigameWindow : MiniGameWindow
    {
        public override Type PresetType => typeof(UVLampMinigamePreset);

        [HideInInspector] public UVLampMinigamePreset currentPreset = null;

        #region Inspector

        [SerializeField]
        public RectTransform lightRect = null;

        [HideInInspector]
        public int evidences = 0;
        /// <summary>
        /// Count of validated evidence, also used as the index of the next checkbox to enable.
        /// </summary>
        private int progress = 0;

        [SerializeField]
        public float completionTime = 0;

        #endregion

        [SerializeField]
        private GameObject checkBoxPrefab = null;

        [SerializeField]
        private Transform checkBoxPlace = null;

        private Vector3 checkBoxOffset;

        private List<Animator> checkBoxAnimators = new List<Animator>();
        

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset = null)
        {
            currentPreset = BaseInit<UVLampMinigamePreset, UVLampMinigameState, UVLampMinigameWindow>(owner, customer, preset);

            string setupName = currentPreset.GetASetup();
            Transform setup = transform.FindRecursive(setupName);

            if (!setup)
            {
                Debug.LogError("No setup has the name <" + setupName + ">");
            }
            else
            {
                setup.gameObject.SetActive(true);
            }

            var fingerPrints = setup.GetComponentsInChildren<UVLamp_FingerPrint>();
            foreach (var fingerPrint in fingerPrints)
            {
                fingerPrint.Init(this);
                evidences++;
                // The offset grows after each use, so boxes sit at 0, 0.8, 1.6 and so on from
                // checkBoxPlace.
                checkBoxAnimators.Add(Instantiate(checkBoxPrefab, checkBoxPlace.position + checkBoxOffset, Quaternion.identity, checkBoxPlace).GetComponent<Animator>());
                checkBoxOffset += Vector3.right * 0.8f;
            }
        }

        public void IncreaseProgress()
        {
            progress++;
            // Completion and finish are called directly; OnGameCompleted's guard keeps a repeat
            // from replaying its effects.
            if (evidences == progress)
            {
                OnGameCompleted();
                OnGameFinished();
            }
        }

        public void ValidateEvidence()
        {
            OnGameCorrect(transform, "minigameClickParticlesPool", true);
            // progress is read before IncreaseProgress raises it, so this must run first for the
            // same evidence to light its own box.
            checkBoxAnimators[progress].enabled = true;
        }
    }
}
