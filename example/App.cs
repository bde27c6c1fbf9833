/*
 * Assembles the example's Unity side in code. App.Start constructs the app, which creates the
 * navigation data, writes the streaming assets files and registers the scenes, then gives
 * BuildFirstScene to Host.Build. BuildFirstScene makes the event system, camera and navigator,
 * plus managers for urls, story events, notifications, audio and translation, setting their values
 * by field name. Data assets that views share are made lazily by Shared, one per type in
 * SharedAssetTypes, and filled on creation: stage titles, music clips and story events here, every
 * other type by Content.FillShared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaNia.Audio;
using PrivaNia.Communication;
using PrivaNia.DataHandling;
using PrivaNia.Presentation;
using PrivaNia.Presentation.ScriptableObjects;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PrivaNia.Example
{
    /// <summary>
    /// Unity's part of the program, done by hand: the first scene with the navigator and the
    /// managers the views reach, the data assets the scenes share, and a builder for every scene the
    /// navigator loads. Scenes hold only the objects that the views look up, and art is blank.
    /// </summary>
    public sealed partial class App
    {
        /// <summary>
        /// Public scene names; of these, only LoadingScene is handed to the navigator here.
        /// </summary>
        public const string LoadingScene = "Loading";
        public const string VideoScene = "Video";
        public const string ErrorScene = "Error";
        public const string ConfirmationScene = "Confirmation";

        /// <summary>The data assets that views read and write to hand data on to each other.</summary>
        private static readonly Type[] SharedAssetTypes =
        {
            typeof(UserData), typeof(StoryEditionData), typeof(StoryNameEditionData), typeof(StoryCharactersData),
            typeof(StageScenariosData), typeof(StageElementsData), typeof(StagesMusicData), typeof(StoryTextData),
            typeof(ActivityData), typeof(JournalData), typeof(LocalAchievementsStatusData), typeof(FoundWordsData),
            typeof(StagesInfoData), typeof(StoryEventsData), typeof(GlobalAchievementsData), typeof(AudioClipList),
            typeof(ScenarioItemsDataList), typeof(ElementItemsDataList), typeof(MusicItemsDataList),
            typeof(CharacterExpressionItemDataList), typeof(AudioMixer)
        };

        /// <summary>
        /// One asset per type, filled once when Shared first makes it; later calls return the same
        /// object.
        /// </summary>
        private readonly Dictionary<Type, Object> sharedAssets = new Dictionary<Type, Object>();

        /// <summary>
        /// Null until BuildFirstScene has run.
        /// </summary>
        public PrivaNiaNavigator Navigator { get; private set; }
        /// <summary>
        /// Created in the constructor before CreateStreamingAssets and RegisterScenes run.
        /// </summary>
        public PrivaNiaNavigationData NavigationData { get; }

        // The navigator's generic data, which the video, error and confirmation views show.
        public VideoData VideoData { get; } = ScriptableObject.CreateInstance<VideoData>();
        public ErrorData ErrorData { get; } = ScriptableObject.CreateInstance<ErrorData>();
        public ConfirmationData ConfirmationData { get; } = ScriptableObject.CreateInstance<ConfirmationData>();

        /// <summary>
        /// Builds the first scene and registers the other scenes; the navigator starts on the next
        /// frame. The persistent and streaming assets folders are the ones Application names.
        /// </summary>
        public static App Start(string serverUrl = null)
        {
            // The constructor runs first, so the navigation data, streaming assets and scene
            // registrations exist before the first scene is built.
            var app = new App(serverUrl);
            Host.Build(app.BuildFirstScene);
            return app;
        }

        private App(string serverUrl)
        {
            // With no server url given, a fixed local fallback is used, and it becomes the base of
            // both urls made in Urls.
            this.serverUrl = serverUrl ?? "http://127.0.0.1:1";
            NavigationData = ScriptableObject.CreateInstance<PrivaNiaNavigationData>();
            CreateStreamingAssets();
            RegisterScenes();
        }

        private readonly string serverUrl;

        /// <summary>The asset of that type that every scene shares, made on first use.</summary>
        public T Shared<T>() where T : Object => (T)Shared(typeof(T));

        public Object Shared(Type type)
        {
            // Types outside SharedAssetTypes give null. The generic Shared<T> then casts that null
            // and also returns null.
            if (!SharedAssetTypes.Contains(type)) return null;
            if (!sharedAssets.TryGetValue(type, out var asset))
            {
                // AudioMixer is built by its constructor with the name Master; every other listed
                // type is made with CreateInstance.
                asset = type == typeof(AudioMixer) ? new AudioMixer("Master") : (Object)ScriptableObject.CreateInstance(type);
                asset.name = type.Name;
                // Stored before filling, so a fill that asks Shared for the same type gets this
                // asset instead of making a second one.
                sharedAssets[type] = asset;
                FillSharedAsset(asset);
            }
            return asset;
        }

        /// <summary>
        /// Three types are filled here; every other type goes to Content.FillShared.
        /// </summary>
        private void FillSharedAsset(Object asset)
        {
            switch (asset)
            {
                case StagesInfoData stagesInfo:
                    stagesInfo.stageTitles = new[] { "Aquí comienza", "Todo cambia", "Así termina" };
                    break;
                case AudioClipList musicList:
                    foreach (var track in new[] { "amb_introclean", "amb_introflutes", "amb_introperc" })
                        musicList.Clips.Add(Content.Clip(track, 2f));
                    break;
                case StoryEventsData eventsData:
                    eventsData.EventsData = StoryEvents();
                    break;
                default:
                    Content.FillShared(asset);
                    break;
            }
        }

        private void BuildFirstScene()
        {
            // An EventSystem is needed for UI clicks to reach the buttons the views add.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Camera").AddComponent<Camera>();

            Navigator = new GameObject("Navigator").AddComponent<PrivaNiaNavigator>();
            // The navigator gets its loading scene name, data assets, videos and quit confirmation
            // through Host.Set before it starts, which Start places on the next frame.
            Host.Set(Navigator, "loadingSceneName", LoadingScene);
            Host.Set(Navigator, "navigationData", NavigationData);
            Host.Set(Navigator, "videoData", VideoData);
            Host.Set(Navigator, "errorData", ErrorData);
            Host.Set(Navigator, "confirmationData", ConfirmationData);
            // Each video names a file that CreateStreamingAssets writes into the Standalone
            // folder.
            Host.Set(Navigator, "firstTimeVideoData", Video("Bienvenida", "bienvenida.mp4"));
            Host.Set(Navigator, "firstStageVideoData", Video("Aquí comienza", "etapa1.mp4"));
            Host.Set(Navigator, "charactersVideoData", Video("Los personajes", "personajes.mp4"));
            Host.Set(Navigator, "secondStageVideoData", Video("Todo cambia", "etapa2.mp4"));
            Host.Set(Navigator, "thirdStageVideoData", Video("Así termina", "etapa3.mp4"));
            Host.Set(Navigator, "quitConfirmationData", Confirmation("Salir", "¿Quieres cerrar la aplicación?"));

            var urlsManager = new GameObject("Urls Manager").AddComponent<UrlsManager>();
            // Both urls in this data derive from serverUrl.
            Host.Set(urlsManager, "urlsData", Urls(serverUrl));

            var events = new GameObject("Story Events Manager").AddComponent<StoryEventsManager>();
            // Shared is passed as the lookup, so this manager gets the same asset instances as
            // every other caller of Shared.
            Host.Wire(events, Shared);

            BuildNotificationManager();
            BuildAudio();

            var translation = new GameObject("Database Translation Manager").AddComponent<DatabaseTranslationManager>();
            Content.Fill(translation);
            Host.Wire(translation, Shared);
        }

        private void BuildAudio()
        {
            // Every group below is made on this one shared mixer, so the volume controls and the
            // sound managers act on the same mixer.
            var mixer = Shared<AudioMixer>();
            var music = new GameObject("Music").AddComponent<BGMusicSceneManager>();
            Host.Set(music, "bgMusicSceneSettings", AudioSettings(new AudioMixerGroup(mixer, "Music")));
            Host.Wire(music, Shared);

            var ambient = new GameObject("Ambient Sound").AddComponent<AmbientSoundSceneManager>();
            Host.Set(ambient, "ambientSoundSceneSettings", AudioSettings(new AudioMixerGroup(mixer, "Ambient")));

            var effects = new GameObject("Sound Effects").AddComponent<AudioSourceSFX>();
            Host.Set(effects, "mixerGroupUI", new AudioMixerGroup(mixer, "UI"));
            Host.Set(effects, "mixerGroupInGame", new AudioMixerGroup(mixer, "InGame"));
            Host.Set(effects, "mixerGroupLocutions", new AudioMixerGroup(mixer, "Locutions"));

            // The volume pop-up: a slider for the music and one for the sound effects, each on its
            // exposed mixer parameter, with confirm and cancel buttons. The AudioButtons of the
            // main menu and the stage open it.
            var manager = new GameObject("Audio Control Pop-up Manager").AddComponent<AudioControlPopUpManager>();
            var popup = Child<AudioControlPopup>(manager, "Audio Control Pop-up");
            // One MixerVolumeControl per exposed parameter, MusicVolume then SFXVolume, each with
            // its own slider and a starting volume of 1.
            Host.Set(popup, "parameterList", new[] { "MusicVolume", "SFXVolume" }.Select(parameter =>
            {
                var control = Child<MixerVolumeControl>(popup, parameter);
                Host.Set(control, "slider", control.gameObject.AddComponent<Slider>());
                Host.Set(control, "audioMixer", mixer);
                Host.Set(control, "parameterExposeName", parameter);
                Host.Set(control, "volume", 1f);
                return new VolumeParameter { volumeControl = control };
            }).ToList());
            // Aceptar keeps the new volumes; Cancelar resets them.
            Child<Button>(popup, "Aceptar").onClick.AddListener(popup.ConfirmChanges);
            Child<Button>(popup, "Cancelar").onClick.AddListener(popup.ResetVolumes);
            Host.Set(manager, "audioControlPopup", popup);
        }

        /// <summary>Cross-fades of half a second along straight lines, sent to the group.</summary>
        public static AudioSceneSettings AudioSettings(AudioMixerGroup group)
        {
            var settings = ScriptableObject.CreateInstance<AudioSceneSettings>();
            // Fade-in rises in a straight line from 0 at time 0 to 1 at time 1, and fade-out is
            // the reverse.
            settings.CrossFadeInBehaviour = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            settings.CrossFadeOutBehaviour = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            settings.CrossFadeDuration = 0.5f;
            settings.AudioMixerGroup = group;
            return settings;
        }

        private void BuildNotificationManager()
        {
            var manager = new GameObject("Notification Manager");
            var active = new GameObject("Active Notifications").transform;
            var inactive = new GameObject("Inactive Notifications").transform;
            active.SetParent(manager.transform);
            inactive.SetParent(manager.transform);
            // Three Pool components on one object, each given its own freshly made notification
            // prefab and the inactive parent.
            for (int i = 0; i < 3; i++)
            {
                var pool = manager.AddComponent<Pool>();
                Host.Set(pool, "prefab", NotificationPrefab());
                Host.Set(pool, "poolParent", inactive);
            }
            // The notification manager shares the object with the pools and gets the same inactive
            // parent.
            var notifications = manager.AddComponent<NotificationManager>();
            Host.Set(notifications, "activeNotificationsParent", active);
            Host.Set(notifications, "inactiveNotificationsParent", inactive);
            Host.Set(notifications, "localNotificationAudioClip", Content.Clip("estrella", 0.5f));
        }

        private static GameObject NotificationPrefab()
        {
            return Host.Prefab("Notification", prefab =>
            {
                var notification = prefab.AddComponent<Notification>();
                // Reads the Animator without adding one, so the prefab must already have it.
                prefab.GetComponent<Animator>().runtimeAnimatorController = Panels();
                // Wired before the buttons are read, because audioButton and closeButton are taken
                // from the notification's fields.
                Host.Wire(notification);
                var audioButton = (Button)Host.Get(notification, "audioButton");
                audioButton.gameObject.AddComponent<ButtonSFX>();
                // The close button dismisses its own card; both buttons wait off until the card has shown.
                var closeButton = (Button)Host.Get(notification, "closeButton");
                // A persistent listener is stored as serialized data on the event, unlike one
                // added with AddListener, so it carries over to copies made from the prefab.
                UnityEditor.Events.UnityEventTools.AddPersistentListener(closeButton.onClick, notification.Dismiss);
                closeButton.enabled = audioButton.enabled = false;
            });
        }

        /// <summary>Show and hide animations of a third of a second, as the panels' animators play.</summary>
        public static RuntimeAnimatorController Panels()
            => new RuntimeAnimatorController(new AnimationClip("Show", 0.3f), new AnimationClip("Hide", 0.3f));

        /// <summary>The URLs data asset: the app's server at serverUrl, and its sharing page.</summary>
        public static UrlsData Urls(string serverUrl)
        {
            // The private urls dictionary and the nested UrlsPair type are reached by reflection,
            // and each pair gets only its development field. Example: for serverUrl X, Endpoints
            // maps to X and Sharing to X followed by /compartir.
            var urls = ScriptableObject.CreateInstance<UrlsData>();
            var dictionary = (System.Collections.IDictionary)Host.Get(urls, "urls");
            // GetNestedType gives null unless UrlsPair is a non-public nested type, and
            // CreateInstance would then throw.
            var pairType = typeof(UrlsData).GetNestedType("UrlsPair", System.Reflection.BindingFlags.NonPublic);
            foreach (var (type, url) in new[] { (UrlType.Endpoints, serverUrl), (UrlType.Sharing, serverUrl + "/compartir") })
            {
                object pair = Activator.CreateInstance(pairType);
                pairType.GetField("development").SetValue(pair, url);
                dictionary[type] = pair;
            }
            return urls;
        }

        private static VideoData Video(string title, string file)
        {
            var video = ScriptableObject.CreateInstance<VideoData>();
            // The title doubles as the asset name and the description.
            video.name = title;
            video.title = title;
            video.description = title;
            video.buttonText = "Continuar";
            video.defaultVideoUrl = file;
            return video;
        }

        /// <summary>
        /// Builds an error asset with only its title and description set.
        /// </summary>
        private static ErrorData Error(string title, string description)
        {
            var error = ScriptableObject.CreateInstance<ErrorData>();
            error.title = title;
            error.description = description;
            return error;
        }

        public static ConfirmationData Confirmation(string title, string description)
        {
            var confirmation = ScriptableObject.CreateInstance<ConfirmationData>();
            confirmation.title = title;
            confirmation.description = description;
            // Every confirmation built here has the buttons Sí and No.
            confirmation.acceptText = "Sí";
            confirmation.cancelText = "No";
            return confirmation;
        }

        /// <summary>
        /// The help messages and achievements that StoryEventsManager unlocks, named after its
        /// achievements.
        /// </summary>
        private static StoryEventData[] StoryEvents()
        {
            var events = new List<StoryEventData>();
            // Help messages numbered 4 to 15, twelve in all.
            for (int help = 4; help <= 15; help++)
            {
                var data = ScriptableObject.CreateInstance<HelpData>();
                data.name = "Help" + help;
                data.title = "Ayuda " + help;
                data.text = "Una ayuda para seguir tu historia.";
                data.audio = Content.Clip("ayuda_" + help, 1f);
                // && binds before ||: 4 to 5 go to stage 0, 6 to 7 and 10 to 12 to stage 1, and 8
                // to 9 and 13 to 15 to stage 2. For help 9: 9 < 6 and 9 < 8 are false, and 9 >= 10
                // is false, so the stage is 2.
                data.stage = help < 6 ? 0 : help < 8 || help >= 10 && help <= 12 ? 1 : 2;
                events.Add(data);
            }
            string[] stars = { "A", "B", "C" };
            // Nine local achievements, three per stage. Stage and star are zero-based, but the id
            // counts stages from 1, so stage 1 with star 2 gives E2C.
            for (int stage = 0; stage < 3; stage++)
                for (int star = 0; star < 3; star++)
                {
                    var data = ScriptableObject.CreateInstance<LocalAchievementData>();
                    data.name = $"Local Achievement E{stage + 1}{stars[star]}";
                    data.id = $"E{stage + 1}{stars[star]}";
                    data.stage = stage;
                    data.starNumber = star;
                    data.text = "Un objetivo de la etapa " + (stage + 1);
                    events.Add(data);
                }
            return events.ToArray();
        }

        /// <summary>The terms, a blank file for each video and what the content export copies, in the streaming assets folder.</summary>
        private static void CreateStreamingAssets()
        {
            // The Standalone subfolder is created first so the writes below find it;
            // CreateDirectory does nothing if it already exists.
            string videos = Path.Combine(Application.streamingAssetsPath, "Standalone");
            Directory.CreateDirectory(videos);
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Terminos.pdf"), "Términos y condiciones");
            foreach (var file in new[] { "bienvenida.mp4", "etapa1.mp4", "personajes.mp4", "etapa2.mp4", "etapa3.mp4" })
                File.WriteAllBytes(Path.Combine(videos, file), new byte[0]);
            // The content export sources go into the same Standalone folder as the videos.
            Content.WriteExportSources(videos);
        }
    }
}
