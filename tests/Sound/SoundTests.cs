/*
 * Drives the music, ambient and sound-effect managers and the volume popup through a test host
 * that advances frames and seconds, then checks which audio sources play, which clips and at what
 * volume. Managers are built on fresh objects, and their private fields are filled by name through
 * Host.Set before they start. Plays are read back in the order AudioSource.History records them.
 * The fade checks sample at 0.25 s and 0.6 s, which brackets a fade that is partway at the first
 * point and finished by the second. The last test carries volume settings across Host.Reset and a
 * fresh StartApp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrivaNia.Audio;
using PrivaNia.Example;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace PrivaNia.Tests.Sound
{
    public class SoundTests : AppTest
    {
        /// <summary>
        /// Both clips last 2 s, so neither ends by itself during the 0.6 s fade waits below. Their
        /// names are the ones the music manager and triggers look tracks up by.
        /// </summary>
        private readonly AudioClip calm = Content.Clip("calma", 2f), adventure = Content.Clip("aventura", 2f);

        /// <summary>
        /// Builds a music manager that holds both clips. With persistent true, it is the one the
        /// second test expects to survive scene loads and to replace any manager already present.
        /// </summary>
        private BGMusicSceneManager Music(bool persistent) => Make<BGMusicSceneManager>("Music", m =>
        {
            var list = ScriptableObject.CreateInstance<AudioClipList>();
            list.Clips.AddRange(new[] { calm, adventure });
            Host.Set(m, "musicList", list);
            Host.Set(m, "isScenePersistance", persistent);
            Host.Set(m, "bgMusicSceneSettings", App.AudioSettings(null));
        });

        private static AudioSourceSFX Effects() => Make<AudioSourceSFX>("Sound Effects");

        /// <summary>A request on the channel of that name (UI, INGAME or LOCUTIONS).</summary>
        private static SimpleSFXRequest Request(string channel, AudioClip clip, float autoStartDelay = -1f) => Make<SimpleSFXRequest>(clip.name, r =>
        {
            Host.Set(r, "playSfxType", Enum.Parse(typeof(BaseSFXTrigger).GetNestedType("PlaySfxType", BindingFlags.NonPublic), channel));
            Host.Set(r, "audioClip", clip);
            Host.Set(r, "autoStarPlay", autoStartDelay >= 0f);
            Host.Set(r, "autoStartDelay", autoStartDelay);
        });

        /// <summary>
        /// Clip names in the order they began playing, one-shots included, so a sequence assertion
        /// also checks order.
        /// </summary>
        private static IEnumerable<string> Played => AudioSource.History.Select(p => p.Clip.name);

        [Fact]
        public void MusicCrossFadesBetweenItsTwoSourcesToTheTrackNamedAndFadesOutOnStop()
        {
            // A non-persistent manager is enough here because no scene is loaded in this test.
            var music = Music(false);
            var sources = music.GetComponentsInChildren<AudioSource>();
            Make<BGMusicSceneTrigger>("Trigger", t => Host.Set(t, "musicName", "calma")).PlayMusicRequest();
            Host.RunSeconds(0.6f);
            // Once the fade has ended, the first source holds the requested track at full volume
            // and the second source is idle.
            Assert.True(sources[0].isPlaying && sources[0].clip == calm && sources[0].volume == 1f);
            Assert.False(sources[1].isPlaying);

            // Switching tracks starts the new clip on the idle second source, and the two
            // cross-fade. At 0.25 s both volumes sit between 0.3 and 0.7.
            music.PlayTrack("aventura");
            Host.RunSeconds(0.25f);
            Assert.True(sources[0].isPlaying && sources[1].isPlaying && sources[1].clip == adventure);
            Assert.InRange(sources[0].volume, 0.3f, 0.7f);
            Assert.InRange(sources[1].volume, 0.3f, 0.7f);
            Host.RunSeconds(0.35f);
            // After the cross-fade the new track ends up back on the first source at volume 1,
            // with the second source stopped. This means the first source is always the one that
            // holds the current track.
            Assert.True(sources[0].isPlaying && sources[0].clip == adventure && sources[0].volume == 1f);
            Assert.False(sources[1].isPlaying);

            music.StopTrack();
            Host.RunSeconds(0.6f);
            Assert.False(sources[0].isPlaying || sources[1].isPlaying);

            // Asked for again halfway through the fade to another track, the first track plays.
            music.PlayTrack("calma");
            Host.RunSeconds(0.6f);
            music.PlayTrack("aventura");
            Host.RunSeconds(0.25f);
            music.PlayTrack("calma");
            Host.RunSeconds(0.6f);
            // Only calm is left playing, so the half-finished fade towards adventure is dropped
            // instead of being finished or left on the second source.
            Assert.Equal(new[] { calm }, sources.Where(source => source.isPlaying).Select(source => source.clip));
        }

        [Fact]
        public void OneMusicManagerLivesAtATimeAndAPersistentOneOutlivesTheScenesThatBringTheirOwn()
        {
            var first = Music(false);
            var kept = Music(true);
            // The comparison goes through Unity's overloaded == on purpose: a destroyed component
            // is equal to null but is not a null reference, so Assert.Null would fail. Creating
            // the persistent manager removes the earlier one.
            Assert.True(first == null);
            kept.PlayTrack("calma");
            Host.RunSeconds(0.6f);

            SceneManager.RegisterScene("Cuento", () => Music(false));
            SceneManager.LoadScene("Cuento");
            // These frames give the scene load and the manager that the scene brings time to run,
            // and that manager is expected to remove itself.
            Host.RunFrames(3);
            Assert.Same(kept, BGMusicSceneManager.sceneInstance);
            Assert.Same(kept, Object.FindObjectsOfType<BGMusicSceneManager>().Single());
            Assert.True(kept.GetComponentInChildren<AudioSource>().isPlaying);
        }

        [Fact]
        public void ASecondSoundEffectsManagerRemovesItselfWithoutMakingSourcesOfItsOwn()
        {
            var sfx = Effects();
            var copy = Effects();
            // Three sources belong to the first manager, one for each channel (UI, InGame and
            // locutions), and the copy has added none.
            Assert.Equal(3, Object.FindObjectsOfType<AudioSource>().Length);
            // Unity only destroys an object at the end of a frame, so the copy reads as null only
            // after a frame has run.
            Host.Frame();
            Assert.True(copy == null);
            Assert.Same(sfx, AudioSourceSFX.Instance);
        }

        [Fact]
        public void AmbientSoundPlaysAtOnceOrCrossFadesAndStopsWithOrWithoutAFade()
        {
            var ambient = Make<AmbientSoundSceneManager>("Ambient", a => Host.Set(a, "ambientSoundSceneSettings", App.AudioSettings(null)));
            var sources = ambient.GetComponentsInChildren<AudioSource>();
            ambient.PlayAmbientSound(calm);
            Assert.True(sources[0].isPlaying && sources[0].volume == 1f);
            Assert.Same(calm, ambient.GetCurrentAmbient());

            Make<BaseAmbientTrigger>("Forest", t => t.AmbientSound = adventure).PlayAmbientSoundRequest();
            Host.RunSeconds(0.25f);
            Assert.True(sources[0].isPlaying && sources[1].isPlaying);
            Assert.InRange(sources[1].volume, 0.3f, 0.7f);
            Host.RunSeconds(0.35f);
            Assert.Same(adventure, ambient.GetCurrentAmbient());
            Assert.True(sources[0].isPlaying && sources[0].volume == 1f && !sources[1].isPlaying);

            ambient.StopAmbientSound();
            Host.RunSeconds(0.25f);
            Assert.InRange(sources[0].volume, 0.3f, 0.7f);
            Host.RunSeconds(0.35f);
            Assert.Null(ambient.GetCurrentAmbient());
            Assert.False(sources[0].isPlaying);

            ambient.PlayAmbientSound(calm);
            ambient.StopAmbientSound(false);
            Assert.Null(ambient.GetCurrentAmbient());
            Assert.False(sources[0].isPlaying);
        }

        [Fact]
        public void ButtonClicksOverlapOnTheUiSourceAndAnInGameEffectReplacesTheOnePlaying()
        {
            var sfx = Effects();
            foreach (var name in new[] { "aceptar", "volver" })
                Person.Click(Make<ButtonSFX>(name, b => b.SetClickAudioSFX(Content.Clip(name, 0.3f))).GetComponent<Button>());
            Assert.Equal(new[] { "aceptar", "volver" }, Played);
            // Both clicks were one-shots on the UI source, so the second did not cut off the
            // first.
            Assert.All(AudioSource.History, p => Assert.True(p.OneShot && p.Source.name == "Audio Source UI"));

            Request("INGAME", Content.Clip("puerta", 1f)).PlaySfxRequest();
            Host.Frame();
            // The frame between the two requests lets the first one start, so the check below
            // shows that the second one replaced a clip that was already playing, rather than one
            // that was only queued.
            Request("INGAME", Content.Clip("pájaro", 1f)).PlaySfxRequest();
            var inGame = sfx.transform.Find("Audio Source InGame").GetComponent<AudioSource>();
            Assert.True(inGame.isPlaying && inGame.clip.name == "pájaro");
        }

        [Fact]
        public void VoiceClipsPlayOneAfterAnotherUntilTheQueueIsStopped()
        {
            var sfx = Effects();
            // The 1 s greeting plays at once, and the two 0.5 s clips wait in the locution queue
            // behind it.
            Request("LOCUTIONS", Content.Clip("hola", 1f)).PlaySfxRequest();
            sfx.PlaySFXLocutionQueue(Content.Clip("soy", 0.5f));
            sfx.PlaySFXLocutionQueue(Content.Clip("Ana", 0.5f));
            Assert.Equal(new[] { "hola" }, Played);

            Host.RunSeconds(1.2f);
            Assert.Equal(new[] { "hola", "soy" }, Played);
            // The queued clip starts when the 1 s clip ends. The 0.99–1.05 window leaves room for
            // the frame step. By 1.2 s only that clip has begun; it would end at 1.5 s.
            Assert.InRange(AudioSource.History[1].Time, 0.99f, 1.05f);
            // Stopping the queue drops the clip still waiting, so nothing new appears in the
            // following second.
            sfx.ForceStopSFXLocutionQueue();
            Host.RunSeconds(1f);
            Assert.Equal(new[] { "hola", "soy" }, Played);
        }

        [Fact]
        public void ARequestSetToStartByItselfPlaysOnceItsDelayHasPassed()
        {
            Effects();
            // With a 1 s delay the request must still be silent at 0.9 s and must have played by
            // 1.1 s.
            Request("UI", Content.Clip("bienvenida", 1f), autoStartDelay: 1f);
            Host.RunSeconds(0.9f);
            Assert.Empty(Played);
            Host.RunSeconds(0.2f);
            Assert.Equal(new[] { "bienvenida" }, Played);
        }

        /// <summary>
        /// Gives NaN when the mixer has no exposed parameter of that name (GetFloat returns false).
        /// Since NaN never equals a number, a missing parameter fails the assertion instead of
        /// passing as zero.
        /// </summary>
        private static float Decibels(AudioMixer mixer, string parameter) => mixer.GetFloat(parameter, out var value) ? value : float.NaN;

        [Fact]
        public void TheVolumePopupSetsTheMixerKeepsWhatIsConfirmedRestoresTheRestAndLoadsItAtTheNextStart()
        {
            LogIn(RegisteredUser());
            var volumeButton = Person.WaitFor<NavigationView>().GetComponentInChildren<AudioButton>().GetComponent<Button>();
            var popup = (AudioControlPopup)Host.Get(AudioControlPopUpManager.Instance, "audioControlPopup");
            var sliders = popup.GetComponentsInChildren<Slider>(true);
            var (confirm, cancel) = (popup.transform.Find("Aceptar").GetComponent<Button>(), popup.transform.Find("Cancelar").GetComponent<Button>());
            var mixer = App.Shared<AudioMixer>();
            Assert.False(popup.gameObject.activeSelf);

            Person.Click(volumeButton);
            Host.Frame();
            Assert.True(popup.gameObject.activeSelf);
            sliders[0].value = 0.5f;
            // The expected decibels equal 20·log10 of the slider value: 0.5 gives −6.02 dB, 0.1
            // gives −20 dB, and the untouched SFX slider at 1 gives 0 dB. The mixer changes as
            // soon as the slider moves, before anything is confirmed.
            Assert.Equal(-6.02f, Decibels(mixer, "MusicVolume"), 2);
            Assert.Equal(0f, Decibels(mixer, "SFXVolume"), 2);
            Person.Click(confirm);
            Assert.False(popup.gameObject.activeSelf);
            // Confirming stores the raw slider value in PlayerPrefs, not the decibels.
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));

            Person.Click(volumeButton);
            sliders[0].value = 0.1f;
            Assert.Equal(-20f, Decibels(mixer, "MusicVolume"), 2);
            Person.Click(cancel);
            Assert.False(popup.gameObject.activeSelf);
            // Cancelling returns the mixer to the last confirmed value, not to 0 dB.
            Assert.Equal(-6.02f, Decibels(mixer, "MusicVolume"), 2);

            // After the reset the restarted app must read the stored 0.5 and apply −6.02 dB again,
            // with SFX still at 0 dB.
            Host.Reset();
            StartApp();
            Host.Frame();
            Assert.Equal(-6.02f, Decibels(App.Shared<AudioMixer>(), "MusicVolume"), 2);
            Assert.Equal(0f, Decibels(App.Shared<AudioMixer>(), "SFXVolume"), 2);
        }
    }
}
