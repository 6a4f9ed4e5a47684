/*
 * Lets the player drag molecules in world space with the mouse, using a physics raycast from the
 * main camera. A press on a collider tagged "Molecule" grabs that collider's grandparent
 * transform. The grabbed molecule is enlarged and then follows the cursor while the button is
 * held. On release it springs back to where it started. OnGameCorrect clears the grab and counts
 * down the pairs left, and completion and finish both run when the count reaches zero.
 */
using System;
using UnityEngine;
using ELRENOR.Core;
using UnityEngine.UI;
using DG.Tweening;
using static UnityEngine.Object;

namespace ALSATO.MiniGames.Molecules
{
    public class MoleculesMinigameWindow : MiniGameWindow
    {
        [HideInInspector] public MoleculesMinigamePreset currentPreset;

        Ray ray;
        Transform molecule;
        Molecule moleculeData;
        Vector3 offset;
        Vector3 initialPosition;
        int moleculesToComplete;

        public override Type PresetType => typeof(MoleculesMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset = null)
        {
            // Get the preset
            currentPreset = this.BaseInit<MoleculesMinigamePreset, MoleculesMinigameState,MoleculesMinigameWindow>(owner, customer, preset);            
            // Counts the active Molecule components in all loaded scenes and halves them as pairs.
            // Integer division means 6 gives 3 and 5 gives 2.
            moleculesToComplete = FindObjectsOfType<Molecule>().Length / 2;
        }

        public override void OnGameCorrect()
        {
            base.OnGameCorrect();
            // Clearing the grab here means a later button release skips the spring-back branch.
            molecule = null;
            moleculesToComplete--;
            // Completion is called before finish, so both run in the same call.
            if (moleculesToComplete == 0)
            {
                OnGameCompleted();
                OnGameFinished();
            }
        }

        protected override void Update()
        {
            base.Update();
            if (Input.GetMouseButtonDown(0))
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out RaycastHit hit))
                {
                    if (hit.collider.tag == ("Molecule"))
                    {
                        // The grabbed transform is two levels above the hit collider, and its
                        // Molecule data is looked up among that transform's children.
                        molecule = hit.transform.parent.parent;
                        moleculeData = molecule.GetComponentInChildren<Molecule>();
                        moleculeData.glow.SetActive(false);

                        initialPosition = molecule.position;
                        molecule.DOScale(Vector3.one * 1.5f, 0.6f).SetEase(Ease.OutElastic);

                        // Keeps only the x and y gap between the molecule and the cursor, so the
                        // molecule holds its grab point and its depth is unaffected.
                        Vector3 diff = (molecule.position - Camera.main.ScreenToWorldPoint(Input.mousePosition));
                        offset = new Vector3(diff.x, diff.y);
                    }
                }
            }
            if (Input.GetMouseButton(0) && molecule)
            {
                Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Debug.Log(position);
                // The cursor is clamped to x in [-5, 5] and y in [-3.6, 2.7] before the offset is
                // added, so the molecule can move past those bounds by the offset. Each frame it
                // covers 15% of the remaining distance.
                molecule.position =Vector3.Lerp(molecule.position, new Vector3(Mathf.Clamp(position.x, -5f, 5f), Mathf.Clamp(position.y, -3.6f, 2.7f), initialPosition.z) + offset, 0.15f);
                molecule.position = new Vector3(molecule.position.x, molecule.position.y, initialPosition.z);
            }
            if (Input.GetMouseButtonUp(0) && molecule)
            {
                // Killing tweens stops the elastic scale-up, so it cannot overwrite the scale
                // reset below.
                molecule.DOKill();
                molecule.DOMove(initialPosition, 0.2f);
                moleculeData.glow.SetActive(true);
                molecule.localScale = Vector3.one;
                molecule = null;
            }
        }
    }
}
