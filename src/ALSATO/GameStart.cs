/*
 * Starts the game: once MainFrame is up it opens the main-menu location, unless a location was already asked for.
 * PlayGameIntro plays the prologue (the intro level), and the profile remembers that the intro was seen.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class GameStart : Singleton<GameStart>
    {
        public const string PLAYED_INTRO_KEY = "PLAYED_INTRO";

        [SerializeField] Level introLevel;
        [SerializeField] Location mainMenu;

        bool locationAsked;

        protected override void Awake()
        {
            base.Awake();
            GameEventSystem.Events.startingLocationLoad.AddListener(location => locationAsked = true, this);
        }

        void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public override IEnumerator Init()
        {
            if (!locationAsked)
            {
                LevelsManifest.GotoLocation(mainMenu);
            }
            return base.Init();
        }

        public void PlayGameIntro(string from)
        {
            Debug.Log("Game intro played from " + from);
            PlayerData.SaveInt(PLAYED_INTRO_KEY, 1);
            LevelsManifest.StartLevel(introLevel);
        }
    }
}
