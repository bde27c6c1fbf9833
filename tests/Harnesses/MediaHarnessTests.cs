/*
 * Builds media-related harnesses with Harness<T>, which fills unset fields with blank objects, and
 * drives them. Each test supplies made-up content through Content.Sprite, Content.Clip, a
 * registered addressable, a gallery path or a capture layer. It then checks the harness's fields
 * by reflection, along with what the host records: the clips played, the URLs opened and the
 * addressable load counts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NativeGalleryNamespace;
using PrivaNia.Audio;
using PrivaNia.Example;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace PrivaNia.Tests.Harnesses
{
    public class MediaHarnessTests : HarnessTest
    {
        [Fact]
        public void AddressablesTestShowsTheLoadedElementPlaysItsSoundAndReleasesItOnceDestroyed()
        {
            var drum = ScriptableObject.CreateInstance<ElementContentData>();
            drum.name = "Tambor";
            drum.fullSprite = Content.Sprite("tambor");
            drum.sound = Content.Clip("tambor", 1f);
            // Registering under "tambor" lets the harness's AssetReference("tambor") load this
            // data object.
            Addressables.RegisterAsset("tambor", drum);
            var test = Harness<AddressablesTest>(t => Host.Set(t, "assetReference", new AssetReference("tambor")));

            // The load takes two frames before its sprite and name show.
            Host.RunFrames(2);
            Assert.Same(drum.fullSprite, Get<Image>(test, "preview").sprite);
            Assert.Equal("Tambor", Get<TMP_Text>(test, "text").text);
            Person.Click(test, "playSoundButton");
            Assert.Same(drum.sound, AudioSource.PlayedClips.Single());
            // Destroying the harness and running one frame brings the load count of "tambor" back
            // to zero, so the asset is released.
            Object.Destroy(test.gameObject);
            Host.Frame();
            Assert.Equal(0, Addressables.LoadCount("tambor"));
        }

        [Fact]
        public void AndroidGallerySaverSavesItsImageInTheAlbumAndOpensIt()
        {
            NativeGallery.GalleryPath = Path.Combine(Folder, "Gallery");
            var saver = Harness<AndroidGallerySaver>();
            Get<Image>(saver, "image").sprite = Content.Sprite("retrato", 16, 8);

            saver.SaveImageToGallery();
            // The image is saved under the gallery root, in "Historias para armar/Personajes", as
            // "Test_Image.png".
            string saved = Path.Combine(Folder, "Gallery", "Historias para armar", "Personajes", "Test_Image.png");
            // The first four bytes of the file are the start of the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(saved).Take(4));
            Assert.Equal(saved, Application.OpenedUrls.Single());
        }

        [Fact]
        public void AndroidVideoPlaybackTestPlaysTheVideoOnTheDeviceOrInTheScreensPlayerAsItsToggleSays()
        {
            const string videos = "https://assets-dev.storyapp.example/common/videos/";
            var test = Harness<AndroidVideoPlaybackTest>();
            var player = Get<VideoPlayer>(Get<VideoPlayerController>(test, "videoPlayerController"), "videoPlayer");

            // After one toggle, the A1 video opens as an external URL. After a second toggle, the
            // B1 video goes to the screen's player, and no further URL opens.
            Person.Toggle(test, "fullscreenToggle");
            test.PlayA1Video();
            Assert.Equal(videos + "EXPORT_PLATAFORMA_A_1/HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_A1.mp4", Application.OpenedUrls.Single());
            Person.Toggle(test, "fullscreenToggle");
            test.PlayB1Video();
            Assert.Equal(videos + "EXPORT_PLATAFORMA_B_1/HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_B1.webm", player.url);
            Assert.Single(Application.OpenedUrls);
        }

        [Fact]
        public void CharacterCaptureTestSavesWhatTheCharacterLayerShowsOfItsContainerWhenSpaceIsPressed()
        {
            // Layer 8 is named "Character", and the capturer's culling mask must be 1 << 8 = 256,
            // that layer alone.
            LayerMask.SetLayerName(8, "Character");
            var test = Harness<CharacterCaptureTest>(t =>
            {
                // The set-up supplies a main camera with the MainCamera tag and a 40×60 container
                // under a canvas.
                new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
                var container = new GameObject("Character").AddComponent<RectTransform>();
                container.SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
                container.sizeDelta = new Vector2(40f, 60f);
                Host.Set(t, "container", container);
            });
            Host.Frame();

            Input.TapKey(KeyCode.Space);
            Host.Frame();
            // Pressing space writes image.png under the data path's "Test Images" folder and opens
            // it.
            string image = Path.Combine(Application.dataPath, "Test Images", "image.png");
            Assert.True(File.Exists(image));
            Assert.Equal(image, Application.OpenedUrls.Single());
            Assert.Equal(1 << 8, Get<SpriteCapturer>(test, "spriteCapturer").GetComponent<Camera>().cullingMask);
        }

        [Fact]
        public void LocutionListTestMakesAButtonNamedAfterEachClipThatPlaysIt()
        {
            Make<AudioSourceSFX>("Sound Effects");
            var test = Harness<LocutionListTest>(t =>
            {
                var template = new GameObject("Locution").AddComponent<ButtonSFX>();
                new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(template.transform);
                // The template is inactive, and GetComponentsInChildren without the
                // include-inactive flag finds only active components. So the two buttons found are
                // the ones made, in clip order.
                template.gameObject.SetActive(false);
                Host.Set(t, "locutionButtonTemplate", template);
                Host.Set(t, "locutionsClip", new List<AudioClip> { Content.Clip("hola", 1f), Content.Clip("adiós", 1f) });
            });

            var buttons = Get<RectTransform>(test, "container").GetComponentsInChildren<ButtonSFX>();
            Assert.Equal(new[] { "hola", "adiós" }, buttons.Select(b => b.GetComponentInChildren<TMP_Text>().text));
            Person.Click(buttons[1].GetComponent<Button>());
            // Clicking the second button plays the clip it is named after.
            Assert.Equal("adiós", AudioSource.PlayedClips.Single().name);
        }

        [Fact]
        public void SpriteBoundsAdapterSizesItsTargetToItsSpritesBoundsTimesTheOffset()
        {
            var adapter = Harness<SpriteBoundsAdapter>(a =>
            {
                // The 200×100 sprite has bounds of 2×1 units, as the asserts show. With the offset
                // (1.5, 2), the target becomes 2×1.5 by 1×2 = (3, 2), and with an offset of one it
                // becomes (2, 1).
                a.GetComponent<SpriteRenderer>().sprite = Content.Sprite("marco", 200, 100);
                Host.Set(a, "boundSizeOffset", new Vector2(1.5f, 2f));
            });
            Host.Frame();
            var target = Get<SpriteRenderer>(adapter, "targetSpriteRenderer");
            Assert.Equal(SpriteDrawMode.Sliced, target.drawMode);
            Assert.Equal(new Vector2(3f, 2f), target.size);

            adapter.SetBoundSizeOffset(Vector2.one);
            Assert.Equal(new Vector2(2f, 1f), target.size);
        }
    }
}
