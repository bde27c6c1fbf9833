using System;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// A view the navigator shows: it can be switched on and off, with its camera, and tells when
    /// it waits for content to load.
    /// </summary>
    public interface IView
    {
        event Action OnWaitingForLoadStarted;
        event Action OnWaitingForLoadFinished;

        void SetActive(bool activate);

        void SetCameraActive(bool activate);
    }
}
