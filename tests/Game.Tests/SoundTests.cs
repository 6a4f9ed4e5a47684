/*
 * Plays sound effects and music in a loaded scene and checks how they behave. Effects play on
 * reused sources parented to the audio manager, and the music can switch, fade and change volume,
 * including while game time is frozen. Each timing assertion rests on the waits that come before
 * it.
 */
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoundTests : PlayerTest
    {
        /// <summary>
        /// Reads the shared parameters asset at each use, giving the clips and mixer groups that
        /// the tests play through.
        /// </summary>
        static SoundParameters Sounds => ScriptableObjectSingleton<SoundParameters>.Instance;

        [Fact]
        public void Sfx_PlaysForItsClipThenStops_StopEndsItEarly()
        {
            Player.LoadScene(1);
            AudioSource source = SFXSingletonPlayer.StaticPlay(Sounds.swipeChapterSFX, Sounds.worldMapAMG);
            Assert.True(source.isPlaying);
            Assert.Equal("swipe", source.clip.name);
            Assert.Same(Sounds.worldMapAMG, source.outputAudioMixerGroup);
            Assert.Same(AudioManager.Instance.transform, source.transform.parent);
            // The two waits bracket the end of the swipe clip: it is still playing after 0.4 s and
            // has stopped by 0.6 s.
            Player.Wait(0.4f);
            Assert.True(source.isPlaying);
            Player.Wait(0.2f);
            Assert.False(source.isPlaying);

            // A source that has finished is handed out again, while a play during playback gets a
            // different source, so stopping one effect leaves the other running.
            Assert.Same(source, SFXSingletonPlayer.StaticPlay(Sounds.mapFirstStarSFX, Sounds.worldMapAMG));
            AudioSource second = SFXSingletonPlayer.StaticPlay(Sounds.swipeChapterSFX, Sounds.worldMapAMG);
            Assert.NotSame(source, second);
            SFXSingletonPlayer.StaticStop(Sounds.mapFirstStarSFX);
            Assert.False(source.isPlaying);
            Assert.True(second.isPlaying);
            // With no mixer group the play is refused and returns null.
            Assert.Null(SFXSingletonPlayer.StaticPlay(Sounds.swipeChapterSFX, null));

            // The suspect's voice, a clip of 0.1 s at half pitch, lasts 0.2 s.
            AudioSource low = SFXSingletonPlayer.StaticPlay(Resources.Load<SFX>("Audio/SFX/SuspectVoice"), Sounds.customerAMG);
            Player.Wait(0.15f);
            Assert.True(low.isPlaying);
            Player.Wait(0.1f);
            Assert.False(low.isPlaying);
        }

        [Fact]
        public void ShopMusicGivesWayToTheLocationMusic_WhenTheShopClosesForTheShift()
        {
            StartLevel(2, false);
            Player.Wait(1.5f);
            AudioSource source = MusicManager.Instance.GetComponent<AudioSource>();
            Assert.Equal("shop_music", source.clip.name);
            Player.Click("Shop/Play");
            Player.Wait(1.5f);
            Assert.Equal("location_music", source.clip.name);
            Assert.True(source.isPlaying && source.loop);
            // Mid-fade the new music's volume sits between 0.2 and 0.6, and 0.6 s later it has
            // reached the location music's 0.8.
            Assert.InRange(source.volume, 0.2f, 0.6f);
            Player.Wait(0.6f);
            Assert.Equal(0.8f, source.volume);
            Assert.Contains("Music started: location_music", Player.Logs);
        }

        [Fact]
        public void MusicChange_FadesOutThenIn_InRealTime_SameMusicKeepsPlaying()
        {
            Player.LoadScene(1);
            MusicManager music = MusicManager.Instance;
            AudioSource source = music.GetComponent<AudioSource>();
            Music location = Resources.Load<Music>("Audio/Music/Location");
            music.Play(location, false);
            Player.Frame();
            // Play without fading reaches the full 0.8 by the next frame, and a fade-in to the
            // music already playing does not restart it.
            Assert.Equal(0.8f, source.volume);
            music.FadeIn(location);
            Player.Frame();
            Assert.Equal(0.8f, source.volume);

            music.LowPassMusic(800);
            Assert.Equal(800, music.LowPassCutoff);
            // With game time frozen the fade must still advance over the waits, and starting the
            // fade clears the low-pass cutoff at once.
            Time.timeScale = 0f;
            music.FadeIn(Sounds.enteringShopMusic);
            Assert.Equal(MusicManager.NoLowPass, music.LowPassCutoff);
            Player.Wait(0.5f);
            Assert.Equal("location_music", source.clip.name);
            Assert.InRange(source.volume, 0.2f, 0.6f);
            Player.Wait(1.6f);
            Assert.Equal("shop_music", source.clip.name);
            // Each music has its own volume: the shop music ends at 1, while the location music
            // sat at 0.8.
            Assert.Equal(1f, source.volume);

            music.Stop(true);
            // Stop with fading clears the current music immediately, and the source itself stops
            // within the next 1.1 s.
            Assert.Null(music.Current);
            Player.Wait(1.1f);
            Assert.False(source.isPlaying);
            Time.timeScale = 1f;
        }
    }
}
