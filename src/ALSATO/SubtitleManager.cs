/*
 * Shows subtitle text in a window and hides it when a dialog is skipped or a cinematic ends or is
 * skipped. A pausing subtitle announces itself as a shown dialog and waits for a tap. The tap
 * raises the skip event, which this class hears and closes on. Closing runs the stored callback
 * once.
 */
using UnityEngine;
using TMPro;
using ELRENOR;
using System;
using static ELRENOR.GameEventSystem;


namespace ALSATO
{
    public class SubtitleManager : Singleton<SubtitleManager>
    {
        [SerializeField] private GameObject subtitleWindow;
        [SerializeField] private TextMeshProUGUI text;

        /// <summary>
        /// Kept across opens that pass no callback, so the stored callback may belong to an earlier
        /// open.
        /// </summary>
        public Action onSubtitleClose;

        bool waitsForTap;

        void OnEnable()
        {
            Events.dialogSkipped.AddListener(OnDialogSkipped, this);
            Events.introFinished.AddListener(OnCinematicFinished, this);
            Events.outroFinished.AddListener(OnCinematicFinished, this);
            Events.tellStoryFinished.AddListener(OnCinematicFinished, this);
            Events.cinematicSkipped.AddListener(OnCinematicFinished, this);
        }


        private void OnCinematicFinished()
        {
            CloseSubtitle();
        }

        private void OnDialogSkipped()
        {
            CloseSubtitle();
        }


        public bool IsOpened()
        {
            return subtitleWindow.activeInHierarchy;
        }

        public void OpenWithText(string textToDisplay, bool pauses = true, Action onClose = null)
        {
            if (onClose != null) {
                onSubtitleClose = onClose;
            }

            text.text = textToDisplay;
            subtitleWindow.gameObject.SetActive(true);
            waitsForTap = pauses;

            if (pauses) {
                Events.dialogShown.Invoke();
            }
        }


        // A tap skips a subtitle that waits for the player.
        void Update()
        {
            if (waitsForTap && IsOpened() && Input.GetMouseButtonDown(0))
            {
                // Cleared first so one tap raises the skip event only once.
                waitsForTap = false;
                Events.dialogSkipped.Invoke();
            }
        }

        public void CloseSubtitle()
        {
            subtitleWindow.gameObject.SetActive(false);
            
            if (onSubtitleClose != null) {
                Action onClose = onSubtitleClose;
                // Cleared before the call, so a callback that opens a new subtitle with its own
                // callback keeps that callback.
                onSubtitleClose = null;
                onClose();
            }
        }
    }
}
