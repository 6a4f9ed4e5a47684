/*
 * The game's shared sounds, one asset (Resources/Parameters/SoundParameters): the sound effects of the world map,
 * customers, tray, objectives, mini-games and result screen, the shop music, and the mixer groups they play on.
 */
using ELRENOR;
using UnityEngine.Audio;

namespace ALSATO
{
    public class SoundParameters : ScriptableObjectSingleton<SoundParameters>
    {
        public AudioMixerGroup worldMapAMG;
        public AudioMixerGroup customerAMG;
        public AudioMixerGroup trayAMG;
        public AudioMixerGroup objectiveAMG;
        public AudioMixerGroup miniGameAMG;
        public AudioMixerGroup scoreAMG;
        public AudioMixerGroup resultScreenAMG;

        public SFX swipeChapterSFX;
        public SFX mapFirstStarSFX;
        public SFX mapSecondStarSFX;
        public SFX mapThirdSFX;
        public SFX artefactGainSFX;
        public SFX artefactsCollectSFX;

        public SFX callClientSFX;
        public SFX customerBalloonPopUpSFX;
        public SFX trayFullSFX;
        public SFX flyingProductSFX;
        public SFX itemArrivedOnTraySFX;
        public SFX removeItemFromTraySFX;
        public SFX shopPurchaseSFX;
        public Music enteringShopMusic;

        public SFX objectiveProgressSFX;
        public SFX objectiveCompletedSFX;
        public SFX objectiveFailedSFX;

        public SFX miniGameCompletedSFX;
        public SFX miniGameFailedSFX;
        public SFX miniGameCorrectSFX;
        public SFX miniGameIncorrectSFX;
        public SFX mousePopsSFX;
        public SFX mouseCatchedSFX;
        public SFX symbolPop;

        public SFX resultObjectiveReached;
    }
}
