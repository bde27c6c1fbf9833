/*
 * Registers with the scene manager one builder per scene the navigator can load, and fills
 * NavigationData with each scene's name and how it is entered. A view scene's name is its
 * ViewKind's name, used both as the scene key and as NavigationData's sceneName. Building a scene
 * makes a main camera and the view, gives the view an empty screens array sized from its screen
 * enum, runs the set-ups chained for its type, sets its error and confirmation assets by field,
 * and wires it last. Set-ups only run when a scene is built, so they may be added after the scenes
 * are registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Audio;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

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

        /// <summary>
        /// Each builder registered here runs later, when its scene is loaded, not during this call.
        /// </summary>
        private void RegisterScenes()
        {
            var scenes = new ViewSceneDataDictionary();
            foreach (var pair in ViewTypes)
            {
                // The lambda below captures this iteration's key and type, so each registered
                // builder makes its own view rather than the last one in the dictionary.
                var viewType = pair.Value;
                // showLoadingOnEnter is true only for the two kinds in ViewsWithLoadingScreen,
                // Navigation and ImmersiveStage.
                scenes[pair.Key] = new ViewSceneData { sceneName = pair.Key.ToString(), showLoadingOnEnter = ViewsWithLoadingScreen.Contains(pair.Key) };
                // The key here and the sceneName above are both the kind's name, e.g.
                // ViewKind.StoryNamer gives "StoryNamer", so the scene name in NavigationData
                // matches the registered scene.
                SceneManager.RegisterScene(pair.Key.ToString(), () => BuildView(pair.Key.ToString(), viewType));
            }
            // The dictionary is replaced as a whole, so only the kinds listed in ViewTypes have
            // scene data.
            NavigationData.viewScenesData = scenes;
            // These three scenes are kept apart from viewScenesData; of them, only the
            // confirmation scene is marked as an overlay.
            NavigationData.videoSceneData = new ViewSceneData { sceneName = VideoScene };
            NavigationData.errorSceneData = new ViewSceneData { sceneName = ErrorScene };
            NavigationData.confirmationSceneData = new ViewSceneData { sceneName = ConfirmationScene, isOverlay = true };

            // The loading scene gets no camera and none of the set-ups or words that BuildView
            // applies.
            SceneManager.RegisterScene(LoadingScene, BuildLoadingScene);
            SceneManager.RegisterScene(VideoScene, () => BuildView(VideoScene, typeof(VideoScreenView)));
            SceneManager.RegisterScene(ErrorScene, () => BuildView(ErrorScene, typeof(ErrorScreenView)));
            SceneManager.RegisterScene(ConfirmationScene, () => BuildView(ConfirmationScene, typeof(ConfirmationScreenView)));

            // The video scene gets the video data asset and a music name in bgMusicToPlay before
            // it is wired.
            SetUp<VideoScreenView>(view =>
            {
                Host.Set(view, "videoData", VideoData);
                Host.Set(view, "bgMusicToPlay", "amb_introclean");
            });
            SetUp<ErrorScreenView>(view => Host.Set(view, "errorData", ErrorData));
            SetUp<ConfirmationScreenView>(view => Host.Set(view, "confirmationData", ConfirmationData));
            // The main menu and the stage have a button that opens the volume pop-up.
            SetUp<NavigationView>(view => Child<AudioButton>(view, "Audio Button"));
            // The AudioButton child exists before the view is wired, since set-ups run ahead of
            // Host.Wire in BuildView.
            SetUp<ImmersiveStageView>(view => Child<AudioButton>(view, "Audio Button"));
            // Set-ups that these add for a type already set up above are chained after it, because
            // SetUp runs earlier set-ups first.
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
            // previous stays null for a type with no set-up yet, and the null-conditional call
            // below then skips it.
            viewSetUps.TryGetValue(typeof(T), out var previous);
            // Each call wraps the earlier set-up instead of replacing it: after
            // SetUp<NavigationView>(a) and then SetUp<NavigationView>(b), building the view runs a
            // and then b. The key is typeof(T), so a set-up for a base type does not run for a
            // derived view.
            viewSetUps[typeof(T)] = view =>
            {
                previous?.Invoke(view);
                // The cast holds because BuildView looks set-ups up by the view's exact type,
                // which is T.
                setUp((T)view);
            };
        }

        /// <summary>
        /// Order matters: the camera and screens are set first, then the set-ups, then the words,
        /// and Host.Wire comes last. A set-up can therefore overwrite screens or viewCamera, and
        /// the words overwrite any same-named field a set-up set.
        /// </summary>
        private void BuildView(string sceneName, Type viewType)
        {
            // The view's camera is the main camera while its scene is on screen.
            var camera = new GameObject(sceneName + " Camera").AddComponent<Camera>();
            // The tag makes this the camera that Camera.main finds while its scene is on screen;
            // each built scene gets a new one.
            camera.tag = "MainCamera";
            // viewType must be a MonoBehaviour type, one from ViewTypes or one of the three fixed
            // scenes, or the cast fails; the view's object is named after the scene.
            var view = (MonoBehaviour)new GameObject(sceneName).AddComponent(viewType);
            Host.Set(view, "viewCamera", camera);

            // A view shows one of its screens at a time, found by the screen's value.
            var screenType = viewType.BaseType.IsGenericType ? viewType.BaseType.GetGenericArguments()[1] : null;
            // The screen enum is the second type argument of the view's generic base class; a view
            // whose base class is not generic gets no array. Negative values are not counted, so
            // an enum of -1, 0, 1 and 2 gives three slots, all left null here. Cast<int> needs an
            // int-based enum.
            if (screenType != null)
                Host.Set(view, "screens", new GameObject[Enum.GetValues(screenType).Cast<int>().Count(value => value >= 0)]);

            if (viewSetUps.TryGetValue(viewType, out var setUp)) setUp(view);
            // Views with no entry in words, such as AchievementsView, keep these fields as they
            // are.
            if (words.TryGetValue(viewType, out var viewWords))
                foreach (var (field, asset) in viewWords) Host.Set(view, field, asset);
            // Wiring comes last, once every field that this method and the set-ups set is in
            // place; Shared is passed here, while the loading scene is wired without it.
            Host.Wire(view, Shared);
        }

        /// <summary>
        /// The words of the errors and confirmations that each view holds, by field: assets made once,
        /// the same on every visit. A description holds {0} where the code puts a value; error buttons
        /// keep their own words.
        /// </summary>
        private readonly Dictionary<Type, (string field, Object words)[]> words = new Dictionary<Type, (string, Object)[]>
        {
            { typeof(LoginView), new (string, Object)[] {
                ("registrationErrorData", Error("No pudimos registrarte", "Algo falló al crear o guardar tu credencial. Inténtalo de nuevo.")),
                ("loginErrorData", Error("Credencial incorrecta", "No hay nadie registrado con esa credencial. Revisa que esté bien escrita.")),
                ("connectionErrorData", Error("Sin conexión", "No pudimos conectar con el servidor. Revisa tu conexión a internet.")) } },
            { typeof(NavigationView), new (string, Object)[] {
                ("getStoriesErrorData", Error("No pudimos abrir tus historias", "Algo falló al cargar tus historias.")),
                ("getStagesErrorData", Error("No pudimos abrir la historia", "Algo falló al cargar las etapas de la historia.")),
                ("getStoryCharactersErrorData", Error("No pudimos abrir la historia", "Algo falló al cargar los personajes de la historia.")),
                ("deleteStoryErrorData", Error("No pudimos borrar la historia", "Algo falló al borrar la historia.")),
                ("deleteStoryConfirmationData", Confirmation("Borrar historia", "¿Quieres borrar esta historia? No podrás recuperarla.")) } },
            { typeof(StoryStarterView), new (string, Object)[] {
                ("activityErrorData", Error("Código incorrecto", "No hay ninguna actividad con el código {0}.")),
                ("storyErrorData", Error("No pudimos crear la historia", "Algo falló al empezar tu historia.")),
                ("connectionErrorData", Error("Sin conexión", "No pudimos conectar con el servidor. Revisa tu conexión a internet.")) } },
            { typeof(StoryNamerView), new (string, Object)[] {
                ("storyUpdateErrorData", Error("No pudimos guardar el nombre", "Algo falló al guardar el nombre de tu historia.")),
                ("loseChangesConfirmationData", Confirmation("Salir sin guardar", "¿Quieres salir? Se perderá el nombre que has escrito.")) } },
            { typeof(ActivityFullDetailsView), new (string, Object)[] { ("connectionErrorData", Error("Sin conexión", "No pudimos guardar tu diario. Revisa tu conexión a internet.")) } },
            { typeof(VideoScreenView), new (string, Object)[] { ("videoPlaybackError", Error("No se puede ver el video", "Algo falló al reproducir el video.")) } },
            { typeof(HelpView), new (string, Object)[] { ("videoPlaybackError", Error("No se puede ver el video", "Algo falló al reproducir el video.")) } },
            { typeof(AddCharacterView), new (string, Object)[] {
                ("returnConfirmation", Confirmation("Volver", "¿Quieres dejar los personajes y volver?")),
                ("removeCharacterConfirmation", Confirmation("Quitar personaje", "¿Quieres quitar este personaje de tu historia?")),
                ("deleteCharacterError", Error("No pudimos quitar el personaje", "Algo falló al quitar el personaje.")) } },
            { typeof(CharacterEditorView), new (string, Object)[] {
                ("getBodyPartsErrorData", Error("No pudimos abrir el editor", "Algo falló al cargar las partes del personaje.")),
                ("saveCharacterErrorData", Error("No pudimos guardar el personaje", "Algo falló al guardar tu personaje.")),
                ("getObjectsErrorData", Error("No pudimos abrir el editor", "Algo falló al cargar los objetos.")),
                ("deleteCharacterErrorData", Error("No pudimos quitar el personaje", "Algo falló al quitar el personaje.")),
                ("changeBodyTypeConfirmation", Confirmation("Cambiar de cuerpo", "¿Quieres cambiar de tipo de cuerpo? Se perderá lo que has hecho en este personaje.")),
                ("loseCharacterEditionConfirmation", Confirmation("Salir del editor", "¿Quieres salir? Se perderán los cambios de este personaje.")) } },
            { typeof(CharacterSheetsView), new (string, Object)[] {
                ("saveCharactersErrorData", Error("No pudimos guardar las fichas", "Algo falló al guardar las fichas de tus personajes.")),
                ("loseChangesConfirmationData", Confirmation("Salir sin guardar", "¿Quieres salir? Se perderán los cambios de las fichas.")) } },
            { typeof(ScenarioCatalogView), new (string, Object)[] {
                ("getScenariosError", Error("No pudimos abrir los escenarios", "Algo falló al cargar los escenarios.")),
                ("getScenarioMusicError", Error("No pudimos abrir la música", "Algo falló al cargar la música del escenario.")) } },
            { typeof(ElementCatalogView), new (string, Object)[] { ("getElementsError", Error("No pudimos abrir los elementos", "Algo falló al cargar los elementos.")) } },
            { typeof(MusicCatalogView), new (string, Object)[] { ("getMusicError", Error("No pudimos abrir la música", "Algo falló al cargar la música.")) } },
            { typeof(ImmersiveStageView), new (string, Object)[] {
                ("loseChangesConfirmation", Confirmation("Salir de la etapa", "¿Quieres salir? Se perderán los cambios de esta etapa.")),
                ("removeCharacterConfirmation", Confirmation("Quitar personaje", "¿Quieres quitar este personaje de tu historia?")),
                ("cleanStageConfirmation", Confirmation("Vaciar escenario", "¿Quieres quitar todo lo que hay en el escenario?")),
                ("deleteCharacterError", Error("No pudimos quitar el personaje", "Algo falló al quitar el personaje.")),
                ("unlockLocalAchievementError", Error("No pudimos guardar tu estrella", "Algo falló al guardar el objetivo cumplido.")) } },
            { typeof(StageSummaryView), new (string, Object)[] {
                ("stageSaveErrorData", Error("No pudimos guardar la etapa", "Algo falló al guardar esta etapa.")),
                ("continueConfirmation", Confirmation("Seguir", "¿Quieres dar la etapa por terminada y seguir?")) } },
            { typeof(StoryChangesView), new (string, Object)[] {
                ("removeScenarioConfirmation", Confirmation("Quitar escenario", "¿Quieres quitar el escenario de esta etapa?")),
                ("removeCharacterConfirmation", Confirmation("Quitar personaje", "¿Quieres quitar este personaje de tu historia?")),
                ("removeElementConfirmation", Confirmation("Quitar elemento", "¿Quieres quitar este elemento de la etapa?")),
                ("deleteCharacterError", Error("No pudimos quitar el personaje", "Algo falló al quitar el personaje.")) } },
            { typeof(StoryEndView), new (string, Object)[] { ("storyUpdateErrorData", Error("No pudimos guardar la historia", "Algo falló al guardar tu historia.")) } },
        };

        /// <summary>An object of the scene with that component (or only its transform), under the parent.</summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            // A GameObject always has its Transform and cannot take a second one, so for T =
            // Transform the existing transform is returned; any other T is added.
            var child = typeof(T) == typeof(Transform) ? (T)(Component)new GameObject(name).transform : new GameObject(name).AddComponent<T>();
            // Passing false keeps the child's local position, rotation and scale rather than its
            // world ones, so the new child sits at its parent's origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private void BuildLoadingScene()
        {
            var loading = new GameObject("Loading").AddComponent<LoadingView>();
            // Wired without Shared, unlike the views that BuildView makes.
            Host.Wire(loading);
            // Passing true includes inactive children, so hidden panels get the controller too;
            // each panel's object is expected to carry an Animator.
            foreach (var panel in loading.GetComponentsInChildren<AnimatedPanel>(true))
                panel.GetComponent<Animator>().runtimeAnimatorController = Panels();
        }
    }
}
