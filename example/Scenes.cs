using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivaNia.Example
{
    /// <summary>
    /// The scenes the navigator loads, one per view plus the loading, video, error and confirmation
    /// scenes. Each builds its view with the objects the view looks up and the shared data assets.
    /// </summary>
    public sealed partial class App
    {
        /// <summary>The view of each scene, by the view kind whose name the scene takes.</summary>
        private static readonly Dictionary<ViewKind, Type> ViewTypes = new Dictionary<ViewKind, Type>
        {
            { ViewKind.Login, typeof(LoginView) },
            { ViewKind.Navigation, typeof(NavigationView) },
            { ViewKind.StoryStarter, typeof(StoryStarterView) },
            { ViewKind.StoryNamer, typeof(StoryNamerView) },
            { ViewKind.AddCharacter, typeof(AddCharacterView) },
            { ViewKind.CharacterEditor, typeof(CharacterEditorView) },
            { ViewKind.CharacterSheets, typeof(CharacterSheetsView) },
            { ViewKind.ScenarioCatalog, typeof(ScenarioCatalogView) },
            { ViewKind.ImmersiveStage, typeof(ImmersiveStageView) },
            { ViewKind.ElementCatalog, typeof(ElementCatalogView) },
            { ViewKind.MusicCatalog, typeof(MusicCatalogView) },
            { ViewKind.ActivityFullDetails, typeof(ActivityFullDetailsView) },
            { ViewKind.Achievements, typeof(AchievementsView) },
            { ViewKind.Help, typeof(HelpView) },
            { ViewKind.StageSummary, typeof(StageSummaryView) },
            { ViewKind.StorySummary, typeof(StorySummaryView) },
            { ViewKind.StoryChanges, typeof(StoryChangesView) },
            { ViewKind.StoryEnd, typeof(StoryEndView) },
            { ViewKind.StoryPublish, typeof(StoryPublishView) },
            { ViewKind.ExportTool, typeof(ExportToolView) },
        };

        /// <summary>Views whose content takes a while to load show the loading screen on entering.</summary>
        private static readonly ViewKind[] ViewsWithLoadingScreen = { ViewKind.Navigation, ViewKind.ImmersiveStage };

        /// <summary>What a scene holds besides the view's own objects, set before the view wakes.</summary>
        private readonly Dictionary<Type, Action<MonoBehaviour>> viewSetUps = new Dictionary<Type, Action<MonoBehaviour>>();

        private void RegisterScenes()
        {
            var scenes = new ViewSceneDataDictionary();
            foreach (var pair in ViewTypes)
            {
                var viewType = pair.Value;
                scenes[pair.Key] = new ViewSceneData { sceneName = pair.Key.ToString(), showLoadingOnEnter = ViewsWithLoadingScreen.Contains(pair.Key) };
                SceneManager.RegisterScene(pair.Key.ToString(), () => BuildView(pair.Key.ToString(), viewType));
            }
            NavigationData.viewScenesData = scenes;
            NavigationData.videoSceneData = new ViewSceneData { sceneName = VideoScene };
            NavigationData.errorSceneData = new ViewSceneData { sceneName = ErrorScene };
            NavigationData.confirmationSceneData = new ViewSceneData { sceneName = ConfirmationScene, isOverlay = true };

            SceneManager.RegisterScene(LoadingScene, BuildLoadingScene);
            SceneManager.RegisterScene(VideoScene, () => BuildView(VideoScene, typeof(VideoScreenView)));
            SceneManager.RegisterScene(ErrorScene, () => BuildView(ErrorScene, typeof(ErrorScreenView)));
            SceneManager.RegisterScene(ConfirmationScene, () => BuildView(ConfirmationScene, typeof(ConfirmationScreenView)));

            SetUp<VideoScreenView>(view =>
            {
                Host.Set(view, "videoData", VideoData);
                Host.Set(view, "bgMusicToPlay", "amb_introclean");
            });
            SetUp<ErrorScreenView>(view => Host.Set(view, "errorData", ErrorData));
            SetUp<ConfirmationScreenView>(view => Host.Set(view, "confirmationData", ConfirmationData));
            // The main menu and the stage have a button that opens the volume pop-up.
            SetUp<NavigationView>(view => VolumeButton(view));
            SetUp<ImmersiveStageView>(view => VolumeButton(view));
            SetUpStoryScenes();
            SetUpCharacterScenes();
            SetUpStageScenes();
            SetUpStoryEndScenes();
        }

        // What the scenes of each group of views hold besides their own blank objects, each group
        // in a file of its own (Scenes/).
        partial void SetUpStoryScenes();
        partial void SetUpCharacterScenes();
        partial void SetUpStageScenes();
        partial void SetUpStoryEndScenes();

        /// <summary>Adds to what the scene of that view holds; a test may add its own.</summary>
        public void SetUp<T>(Action<T> setUp) where T : MonoBehaviour
        {
            viewSetUps.TryGetValue(typeof(T), out var previous);
            viewSetUps[typeof(T)] = view =>
            {
                previous?.Invoke(view);
                setUp((T)view);
            };
        }

        private void BuildView(string sceneName, Type viewType)
        {
            // The view's camera is the main camera while its scene is on screen.
            var camera = new GameObject(sceneName + " Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            var view = (MonoBehaviour)new GameObject(sceneName).AddComponent(viewType);
            Host.Set(view, "viewCamera", camera);

            // A view shows one of its screens at a time, found by the screen's value.
            var screenType = viewType.BaseType.IsGenericType ? viewType.BaseType.GetGenericArguments()[1] : null;
            if (screenType != null)
                Host.Set(view, "screens", new GameObject[Enum.GetValues(screenType).Cast<int>().Count(value => value >= 0)]);

            if (viewSetUps.TryGetValue(viewType, out var setUp)) setUp(view);
            Host.Wire(view, Shared);
        }

        private void BuildLoadingScene()
        {
            var loading = new GameObject("Loading").AddComponent<LoadingView>();
            Host.Wire(loading);
            foreach (var panel in loading.GetComponentsInChildren<AnimatedPanel>(true))
                panel.GetComponent<Animator>().runtimeAnimatorController = Panels();
        }
    }
}
