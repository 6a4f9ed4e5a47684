/*
 * Fades in the location music through MusicManager at the moment picked by startMusicOn: on
 * enable, on the start-of-shift event, or on an interrogation request.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class MusicPlayer : MonoBehaviour
    {
        [SerializeField] private eStart startMusicOn;
        [SerializeField] public Music locationMusic;

        public enum eStart { onEnable, onStartOfShit, onInterrogationStart }

        private void OnEnable()
        {

            switch (startMusicOn)
            {
                default: break;

                case eStart.onEnable: FadeMusicIn(); break;

                case eStart.onStartOfShit:

                    // The shift argument is ignored; registering with this as owner lets OnDisable
                    // remove the listener.
                    GameEventSystem.Events.startOfShift.AddListener(l => { FadeMusicIn();} ,this );
                    break;

                case eStart.onInterrogationStart:
                    GameEventSystem.Events.startInterrogationRequested.AddListener(() => { FadeMusicIn(); }, this);
                    break;
            }
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void FadeMusicIn()
        {
            // Needs both a MusicManager instance and a music asset, but only a missing asset logs
            // a warning.
            if (Singleton<MusicManager>.Instance && locationMusic)
            {
                Singleton<MusicManager>.Instance.FadeIn(locationMusic);
                Debug.Log("PLAY MUSIC ");
            }
            else if (!locationMusic)
                Debug.LogWarning("Trying to start music but locationMusic is not set");
            
        }

    }
}
