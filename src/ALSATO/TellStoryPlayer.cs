/*
 * Starts one of its tell-story objectives when requestTellStory is raised with an index.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
    public class TellStoryPlayer : MonoBehaviour
    {
        [SerializeField] private TellStoryObjective[] tellstories;

        private void OnEnable()
        {
            // The context makes this the owner of the listener, so UnregisterFromAllEvents in
            // OnDisable removes it.
            using(GameEventSystem.Context(this))
            {
                ELRENOR.GameEventSystem.Events.requestTellStory.AddListener(PlayTellStory);
            }
        }

        void PlayTellStory(int index)
        {
            // Out-of-range indexes are ignored; the story object is activated before
            // StartObjective, so an inactive story can be launched.
            if (tellstories.InRange(index))
            {
                var tellStory = tellstories[index];
                Debug.Log(("Starting objective " + tellStory.name).InColor(Color.cyan));
                tellStory.gameObject.SetActive(true);
                tellStory.StartObjective(null);
            }
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }
    }
}
