/*
 * A Unity component base that fills itself with data once, on Start, through the subclass's
 * ApplyData. It gives subclasses an OnDestruction hook that runs when Unity destroys the object,
 * and lets callers show or hide its GameObject and its camera. ShowLoading and HideLoading only
 * raise events, so listeners decide what a loading state looks like.
 */
using UnityEngine;
using System;

namespace PrivaNia.Presentation
{
    public abstract class GenericView : MonoBehaviour, IView
    {
        [Header("Camera")]
        [SerializeField] private Camera viewCamera = null;

        protected abstract void ApplyData();

        private void Start()
        {
            ApplyData();
        }

        private void OnDestroy()
        {
            OnDestruction();
        }

        protected virtual void OnDestruction()
        {
        }

        public void SetActive(bool activate) => gameObject.SetActive(activate);

        public void SetCameraActive(bool activate) => viewCamera.gameObject.SetActive(activate);

        public void ShowLoading()
        {
            OnWaitingForLoadStarted?.Invoke();
        }

        public void HideLoading()
        {
            OnWaitingForLoadFinished?.Invoke();
        }

        public event Action OnWaitingForLoadStarted;
        public event Action OnWaitingForLoadFinished; 
    }
}
