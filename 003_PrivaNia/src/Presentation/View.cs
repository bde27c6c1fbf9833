/*
 * A generic Unity view base that ties together a disposable presenter type P, a screen enum S and
 * a finish-message enum EM. On Start it hides every screen object and then calls the OnStart hook.
 * On destroy it disposes the presenter before calling OnDestruction. ShowScreen swaps which screen
 * GameObject is active, using the enum's integer value as an index into screens. Initialize and
 * Finalize frame the view's use, and Finalize runs OnFinalize before reporting the message through
 * OnFinished.
 */
using System;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public abstract class View<P, S, EM> : MonoBehaviour, ISpecificView, IView
        where P : IDisposable
        where S : Enum
        where EM : Enum
    {
        [Header("Camera")]
        [SerializeField] protected Camera viewCamera = null;

        [Header("Screens")]
        [SerializeField] private GameObject[] screens = null;

        /// <summary>
        /// Subclasses assign this. OnDestroy calls Dispose on it without a check, so it must be set
        /// before the object is destroyed.
        /// </summary>
        protected P presenter;
        /// <summary>
        /// Its integer value indexes screens, and -1 means no screen is shown.
        /// </summary>
        protected S currentScreenType;
        protected bool wasInitialized;

        public event Action<Enum> OnFinished;
        public event Action OnOutputReset;
        public event Action OnWaitingForLoadStarted;
        public event Action OnWaitingForLoadFinished;

        private void Start()
        {
            DeactivateAllScreens();

            OnStart();
        }

        private void OnDestroy()
        {
            presenter.Dispose();
            OnDestruction();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnFinalize()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnDestruction()
        {
        }

        private void DeactivateAllScreens()
        {
            for (int i = 0; i < screens.Length; ++i)
                screens[i].SetActive(false);
        }

        public void ShowScreen(S screenType)
        {
            // Hide the previous screen before showing the new one. For example, going from 1 to 2
            // hides screens[1] and shows screens[2]. If either value is -1, that side's step is
            // skipped.
            if (Convert.ToInt32(currentScreenType) != -1)
                screens[Convert.ToInt32(currentScreenType)].SetActive(false);

            currentScreenType = screenType;

            if (Convert.ToInt32(currentScreenType) != -1)
                screens[Convert.ToInt32(currentScreenType)].SetActive(true);
        }

        public void Initialize()
        {
            wasInitialized = true;
            OnInitialize();
        }

        public void Finalize(EM message)
        {
            OnFinalize();
            OnFinished?.Invoke(message);
        }

        public void ResetOutput()
        {
            OnOutputReset?.Invoke();
        }

        public void SetActive(bool activate) => gameObject.SetActive(activate);

        public void SetCameraActive(bool activate)
        {
            // Unity's implicit bool is false for a null or destroyed camera, so views without a
            // camera skip this.
            if (viewCamera)
                viewCamera.gameObject.SetActive(activate);
        }

        public void ShowLoading()
        {
            OnWaitingForLoadStarted?.Invoke();
        }

        public void HideLoading()
        {
            OnWaitingForLoadFinished?.Invoke();
        }
    }
}
