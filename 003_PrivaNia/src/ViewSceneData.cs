using System;

namespace PrivaNia
{
    /// <summary>
    /// How a view is loaded: its scene, whether the loading screen shows on entering it, and
    /// whether it lays over the current view. The view itself is found at runtime.
    /// </summary>
    [Serializable]
    public struct ViewSceneData
    {
        public string sceneName;
        public bool showLoadingOnEnter;
        public bool isOverlay;
        [NonSerialized]
        public Presentation.IView view;
    }
}
