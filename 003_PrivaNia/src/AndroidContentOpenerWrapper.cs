using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Opens a saved file, such as an image, in the system's viewer for its type.
    /// </summary>
    public static class AndroidContentOpenerWrapper
    {
        public static void OpenContent(string path)
        {
            Application.OpenURL(path);
        }
    }
}
