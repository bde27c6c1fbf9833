using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivaNia
{
    /// <summary>
    /// Base for screen navigation: each view is an additive scene, and load requests are queued and
    /// run one at a time from Update so two transitions never overlap.
    /// </summary>
    public abstract class UINavigationController : MonoBehaviour
    {
        [Header("Loading Scene")]
        [SerializeField]
        private string loadingSceneName = null;


        /// <summary>
        /// Found once the loading scene has activated; until then it is null, and transitions skip
        /// the loading screen.
        /// </summary>
        private Presentation.LoadingView loadingView;

        // Queue of data for views to load/unload in order.
        private Queue<ViewLoadData> viewsLoadQueue = new Queue<ViewLoadData>();
        /// <summary>
        /// Overlay unloads have their own queue and coroutine slot, so an unload can run while a
        /// load is in progress.
        /// </summary>
        private Queue<ViewLoadData> overlayViewsUnloadQueue = new Queue<ViewLoadData>();

        // Processes state, to avoid loading/unloading at the same time.
        private Coroutine loadingScene;
        private Coroutine unloadingScene;
        private Coroutine showingLoadingScreen;
        private Coroutine hidingLoadingScreen;


        /// <summary>
        /// Nullable structs: null means there is no view, as before the first load or while an
        /// overlay has moved the base view to previousViewSceneData.
        /// </summary>
        protected ViewSceneData? currentViewSceneData;
        protected ViewSceneData? nextViewSceneData;
        protected ViewSceneData? previousViewSceneData;


        // When the navigation controller starts for the first time.
        protected abstract void LoadInitialView();

        // When a view has been finished.
        protected abstract void OnFinishView<T>(T endMessage) where T : Enum;

        // When a view has thrown an error.
        protected abstract void OnThrowError(Presentation.ErrorData errorData, string[] descriptionParams = null);

        // When a view has thrown an confirmation.
        protected abstract void OnThrowConfirmation(Presentation.ConfirmationData confirmationData);


        private void Awake()
        {
            StartCoroutine(InitializingLoadingView());
        }

        private void Start()
        {
            // This is subscribed in Start, after Awake has begun loading the loading scene, so
            // that scene's load event never reaches OnLoadScene.
            SceneManager.sceneLoaded += OnLoadScene;

            OnStart();

            LoadInitialView();
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnLoadScene;

            OnDestruction();
        }

        private void Update()
        {
            // Lets start loading a view ONLY if there is anything on the queue
            // and the app is not loading another view.
            if (viewsLoadQueue.Count > 0 && loadingScene == null)
            {
                // Only one view is dequeued per frame. The slot stays non-null until LoadingView
                // clears it at its very end.
                var loadData = viewsLoadQueue.Dequeue();
                loadingScene = StartCoroutine(LoadingView(loadData.viewSceneData, loadData.onLoadingFinished));
            }

            if (overlayViewsUnloadQueue.Count > 0 && unloadingScene == null)
            {
                var loadData = overlayViewsUnloadQueue.Dequeue();
                unloadingScene = StartCoroutine(UnloadingOverlayView(loadData.viewSceneData, loadData.onLoadingFinished));
            }

            OnUpdate();
        }


        #region Lifecycle


        private IEnumerator InitializingLoadingView()
        {
            AsyncOperation loadOperation = SceneManager.LoadSceneAsync(loadingSceneName, LoadSceneMode.Additive);
            // Holding activation lets the load reach 0.9, the point at which Unity has loaded
            // everything and waits only for activation.
            loadOperation.allowSceneActivation = false;

            yield return new WaitUntil(() => loadOperation.progress >= 0.9f);

            loadOperation.allowSceneActivation = true;
            yield return loadOperation;

            // The lookup runs once the scene is active. It needs exactly one LoadingView in the
            // loaded scenes.
            loadingView = FindObjectOfType<Presentation.LoadingView>();
            loadingView.SetLoadingActive(false);
        }

        /// <summary>
        /// Operation to change from one view to another one, effectively transitioning from one scene to another.
        /// </summary>
        private IEnumerator LoadingView(ViewSceneData viewSceneData, Action onFinished = null)
        {
            // The current scene name is captured before FinalizeCurrentView or
            // DeactivatePreviousViewScene can change currentViewSceneData.
            string currentSceneName = currentViewSceneData?.sceneName;
            string newSceneName = viewSceneData.sceneName;

            bool shouldLoadScene = !string.IsNullOrEmpty(newSceneName);
            // An overlay never unloads the view under it; that view is only deactivated so it can
            // come back when the overlay is unloaded.
            bool shouldUnloadScene = !viewSceneData.isOverlay && !string.IsNullOrEmpty(currentSceneName);

            // Set before any scene loads, because OnLoadScene reads it to decide whether to turn
            // off the current camera.
            nextViewSceneData = viewSceneData;

            // If: Should show loading screen when entering this view.
            if (viewSceneData.showLoadingOnEnter && loadingView)
            {
                showingLoadingScreen = StartCoroutine(ShowingLoadingScreen());
                yield return showingLoadingScreen;
            }

            // Events are unsubscribed before the scene unloads. An overlay instead keeps the base
            // view, inactive, in previousViewSceneData.
            if (!viewSceneData.isOverlay) FinalizeCurrentView();
            else DeactivatePreviousViewScene();

            // If: Should unload current view and load new view with loading screen.
            if (viewSceneData.showLoadingOnEnter && shouldUnloadScene) yield return StartCoroutine(UnloadingScene(currentSceneName));
            // If: Should unload current view and load new view (no loading screen between, ignoring "current")
            // OR Should load new view without loading screen.
            else if (!viewSceneData.showLoadingOnEnter && shouldLoadScene) yield return StartCoroutine(LoadingScene(newSceneName));

            // This is set between the two loading phases. InitializeNewView then rebuilds it with
            // the view that was found.
            currentViewSceneData = viewSceneData;

            // If: Should load new view with loading screen, after the current view was unloaded.
            if (viewSceneData.showLoadingOnEnter && shouldLoadScene) yield return StartCoroutine(LoadingScene(newSceneName));
            // If: Should unload current view without loading screen, after the new view was loaded.
            else if (!viewSceneData.showLoadingOnEnter && shouldUnloadScene) yield return StartCoroutine(UnloadingScene(currentSceneName));

            // If: Should unload prev. view and load new view with loading screen.
            if (viewSceneData.showLoadingOnEnter && loadingView)
            {
                hidingLoadingScreen = StartCoroutine(HidingLoadingScreen());
                yield return hidingLoadingScreen;
            }

            // This runs after the loading screen is hidden, so the new view's Initialize sees the
            // finished scene.
            InitializeNewView();

            nextViewSceneData = null;
            // The slot is cleared before the callback runs, so a LoadView from inside onFinished
            // is picked up on the next Update.
            loadingScene = null;
            onFinished?.Invoke();
        }

        private IEnumerator UnloadingOverlayView(ViewSceneData viewSceneData, Action onFinished = null)
        {
            string overlaySceneName = viewSceneData.sceneName;

            bool shouldUnloadScene = viewSceneData.isOverlay && !string.IsNullOrEmpty(overlaySceneName);

            // Overlay views should never need to show loading screen.
            if (shouldUnloadScene) yield return StartCoroutine(UnloadingScene(overlaySceneName));

            // Restoration runs even when the scene name is empty, so the base view always comes
            // back.
            ActivatePreviousViewScene();

            unloadingScene = null;
            onFinished?.Invoke();
        }

        private IEnumerator LoadingScene(string newSceneName)
        {
            AsyncOperation loadOperation = SceneManager.LoadSceneAsync(newSceneName, LoadSceneMode.Additive);
            yield return new WaitUntil(() => loadOperation.isDone);
        }

        private IEnumerator UnloadingScene(string currentSceneName)
        {
            AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync(currentSceneName);
            yield return new WaitUntil(() => unloadOperation.isDone);
        }


        // Used when entering a new view, with loading screen.
        private IEnumerator ShowingLoadingScreen()
        {
            loadingView.SetLoadingActive(true);
            yield return StartCoroutine(loadingView.StartLoading());

            showingLoadingScreen = null;
        }

        // Used when exiting a previous view, with loading screen.
        private IEnumerator HidingLoadingScreen()
        {
            // The loading view is activated again because OnLoadContentFinish can run without a
            // preceding show.
            loadingView.SetLoadingActive(true);
            yield return StartCoroutine(loadingView.FinishLoading());

            hidingLoadingScreen = null;
        }

        #endregion


        #region Load Views


        private void ActivatePreviousViewScene()
        {
            // Whatever was current becomes lost here, so overlays are expected to be unloaded in
            // the reverse order they were opened.
            currentViewSceneData = previousViewSceneData;
            currentViewSceneData?.view.SetActive(true);

            previousViewSceneData = null;
        }

        private void DeactivatePreviousViewScene()
        {
            previousViewSceneData = currentViewSceneData;
            previousViewSceneData?.view.SetActive(false);

            currentViewSceneData = null;
        }


        private void OnLoadScene(Scene scene, LoadSceneMode loadSceneMode)
        {
            // A full view load turns off the outgoing view's camera as soon as any scene finishes
            // loading. Overlays keep the camera under them.
            if (currentViewSceneData?.view != null && nextViewSceneData != null && !nextViewSceneData.Value.isOverlay)
            {
                currentViewSceneData?.view.SetCameraActive(false);
            }
        }

        /// <summary>
        /// Determines how a new view will be initialized and startup. Depending on the view-specific
        /// settings, it will listen to certain events, initial data, etc.
        /// </summary>
        private void InitializeNewView()
        {
            // This takes the first IView found anywhere, so it relies on only one view being
            // present once the previous scene is gone.
            var views = FindObjectsOfType<MonoBehaviour>().OfType<Presentation.IView>();
            if (views != null && views.Count() > 0)
            {
                if (currentViewSceneData.HasValue)
                {
                    // A new struct is built because the nullable value cannot be modified in
                    // place.
                    currentViewSceneData = new ViewSceneData()
                    {
                        sceneName = currentViewSceneData.Value.sceneName,
                        showLoadingOnEnter = currentViewSceneData.Value.showLoadingOnEnter,
                        isOverlay = currentViewSceneData.Value.isOverlay,
                        view = views.ElementAt(0)
                    };

                    Presentation.IView currentView = currentViewSceneData?.view;
                    Presentation.ISpecificView specificView = currentView as Presentation.ISpecificView;
                    Presentation.IThrowErrorView throwErrorView = currentView as Presentation.IThrowErrorView;
                    Presentation.IThrowConfirmationView throwConfirmationView = currentView as Presentation.IThrowConfirmationView;


                    // Each subscription here has a matching unsubscribe in FinalizeCurrentView.
                    // Keep the two lists in sync.
                    currentView.OnWaitingForLoadStarted += OnLoadContentStart;
                    currentView.OnWaitingForLoadFinished += OnLoadContentFinish;

                    // Errors and confirmations are subscribed before Initialize, since a presenter
                    // may raise them while it starts.
                    if (throwErrorView != null) throwErrorView.OnErrorThrown += OnThrowError;
                    if (throwConfirmationView != null) throwConfirmationView.OnConfirmationThrown += OnThrowConfirmation;

                    // If: Is a specific view (which have a specific intent for navigating one to another)
                    if (specificView != null)
                    {
                        specificView.OnFinished += OnFinishView;
                        specificView.Initialize();
                    }
                }
                else Debug.LogError("There is no current view set.", gameObject);
            }
        }

        /// <summary>
        /// Determines how to unloads a view before transitioning to a new one. Depending on the
        /// view-specific settings, it will unsubcribe to certain events, initial data, etc.
        /// </summary>
        private void FinalizeCurrentView()
        {
            if (currentViewSceneData?.view != null)
            {
                Presentation.IView currentView = currentViewSceneData?.view;
                Presentation.ISpecificView specificView = currentView as Presentation.ISpecificView;
                Presentation.IThrowErrorView throwErrorView = currentView as Presentation.IThrowErrorView;
                Presentation.IThrowConfirmationView throwConfirmationView = currentView as Presentation.IThrowConfirmationView;

                currentView.OnWaitingForLoadStarted -= OnLoadContentStart;
                currentView.OnWaitingForLoadFinished -= OnLoadContentFinish;

                if (specificView != null) specificView.OnFinished -= OnFinishView;
                if (throwErrorView != null) throwErrorView.OnErrorThrown -= OnThrowError;
                if (throwConfirmationView != null) throwConfirmationView.OnConfirmationThrown -= OnThrowConfirmation;
            }
        }
        #endregion


        #region Loading Screen

        /// <summary>
        /// Show and hide are mutually exclusive: starting one stops the other, so content loads
        /// from a view can interrupt a transition animation.
        /// </summary>
        private void OnLoadContentStart()
        {
            // If: Already started loading scene.
            if (showingLoadingScreen != null) return;

            // Interrupts or starts from scratch showing the loading screen.
            if (hidingLoadingScreen != null)
            {
                StopCoroutine(hidingLoadingScreen);
                hidingLoadingScreen = null;
            }

            showingLoadingScreen = StartCoroutine(ShowingLoadingScreen());
        }

        private void OnLoadContentFinish()
        {
            // If: Already started hiding the loading screen.
            if (hidingLoadingScreen != null) return;

            // Interrupts or starts from scratch hiding the loading screen.
            if (showingLoadingScreen != null)
            {
                StopCoroutine(showingLoadingScreen);
                showingLoadingScreen = null;
            }

            hidingLoadingScreen = StartCoroutine(HidingLoadingScreen());
        }

        #endregion


        protected virtual void OnStart() { }
        protected virtual void OnDestruction() { }
        protected virtual void OnUpdate() { }

        /// <summary>
        /// Requests are only queued here. They run in order from Update, and onLoaded fires after
        /// the view has been initialized.
        /// </summary>
        protected void LoadView(ViewSceneData viewSceneData, Action onLoaded = null)
        {
            viewsLoadQueue.Enqueue(new ViewLoadData()
            {
                viewSceneData = viewSceneData,
                onLoadingFinished = onLoaded
            });
        }

        protected void UnloadOverlayView(ViewSceneData viewSceneData, Action onUnloaded = null)
        {
            // Only overlays can be removed this way. A base view is replaced only by loading
            // another view.
            if (!viewSceneData.isOverlay)
            {
                Debug.LogWarning("Cannot unload a view that is not configured as 'Is Overlay'.", gameObject);
                return;
            }

            overlayViewsUnloadQueue.Enqueue(new ViewLoadData()
            {
                viewSceneData = viewSceneData,
                onLoadingFinished = onUnloaded
            });
        }

        private struct ViewLoadData
        {
            public ViewSceneData viewSceneData;
            public Action onLoadingFinished;
        }
    }
}
