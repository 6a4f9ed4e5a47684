/*
 * The timeline behaviour of a cinematic dialog line; a character keeps the one its balloon comes from. While its clip
 * plays, the named character shows the line in a balloon (the clip's own prefab, e.g. a tutorial balloon, or the
 * default dialog balloon); the balloon closes when the clip ends or the dialog is skipped.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

namespace ALSATO
{
    [Serializable]
    public class CinematicDialogBehaviour : PlayableBehaviour
    {
        public string characterName;
        [LocalizedText] public string text;
        public BalloonParameters.BalloonPointer pointer;
        public DialogBalloon balloonPrefab;
        // The TutorialGameButton that a TutorialHintBalloon points at.
        public string hintButtonName;

        DialogBalloon balloon;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            GameObject speaker = GameObject.Find(characterName);
            Character character = speaker ? speaker.GetComponentInChildren<Character>() : null;
            if (!character)
            {
                Debug.LogWarning("CinematicDialogBehaviour: no character named " + characterName);
                return;
            }
            balloon = character.CreateDialogBalloon(pointer, Localization.Localize(text), prefab: balloonPrefab);
            character._balloonOrigin = this;
            if (balloon is TutorialHintBalloon hint)
            {
                hint.hintButtonName = hintButtonName;
            }
            GameEventSystem.Events.dialogSkipped.AddListener(CloseBalloon, this);
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            CloseBalloon();
        }

        void CloseBalloon()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            if (balloon)
            {
                balloon.Close();
            }
            balloon = null;
        }
    }
}
